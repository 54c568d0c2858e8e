/*
 * One boss phase: its max HP, damage factor and the timed actions it uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FlamaUltimatePhase
{
	public float m_MaxHP;
	public float m_DamageFactor;	
	public List<FlamaUltimateAction> m_Actions;
}
