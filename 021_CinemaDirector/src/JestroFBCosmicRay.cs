/*
 * Holds two inspector-assigned transforms marking where a cosmic ray starts and ends.
 */
using BelmeZa;
using UnityEngine;

public class JestroFBCosmicRay : MonoBehaviour
{
    public Transform m_StartRay;
    public Transform m_EndRay;
}
