/*
 * Inspector settings for TechTreePower: damage and healing values, area and timing for the
 * lightning loop, and the FX references it spawns.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class TechTreeData : PowerData
{
	[Header("Damage Settings")]
	public int m_FlatDamage;
	public float m_APPercent;

	[Header("Healing Settings")]
	public float m_HealAmount;
	public float m_LeafMoveSpeed;

	[Header("AOE Settings")]
	public float m_AOERange;
	public float m_GroundZoneScale;
	/// <summary>
	/// Compared against an int loop index, so a value of 2.5 yields three random bolts.
	/// </summary>
	public float m_MaxRandomHits;
	public float m_LightingStrikeInterval;
	public bool m_DoSecondaryBoltsHurt;
	public float m_TreeMaxHeight;
	public float m_TreeGrowDelay;

	[Header("\n\n")]
	public RData m_TreeFX;
	public RData m_LightningFX;
	public RData m_GroundFX;
	public RData m_CastFX;
	public RData m_LeavesFX;
	public RData m_ShockFX;
	public List<FXColor> m_ShockColours = new List<FXColor>();
}
