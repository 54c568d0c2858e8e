/*
 * Holds an inspector-assigned list of power icons; Start does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionBriefingPowers : MonoBehaviour
{
	public List<ImageIgloo> m_PowerIconList;

	void Start () 
	{
	}
}
