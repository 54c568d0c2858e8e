/*
 * Holds a public list of box transforms and has no behaviour of its own.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CourtJester : MonoBehaviour
{
	public List<Transform> m_Boxes;
}
