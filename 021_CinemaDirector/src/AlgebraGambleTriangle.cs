/*
 * Exposes corner transforms; AlgebraGamblePower reads indices 0 to 2 as its hit triangle.
 */
using UnityEngine;

public class AlgebraGambleTriangle : MonoBehaviour
{
    public Transform[] m_PointArray;
}
