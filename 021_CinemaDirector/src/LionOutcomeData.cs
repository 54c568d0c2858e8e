/*
 * Tunable settings for a combat outcome phase: stat percentages, effect resources, a
 * damage-over-time profile, weapon glow entries keyed by knight type, and sound names. The class
 * has no logic, so these values only matter to whatever code reads them.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LionOutcomeData : OutcomePhaseData
{
	/// <summary>
	/// Serializable lets Unity store and edit each entry, holding a knight type, an effect and a
	/// colour list, as an element of m_WeaponGlowDataList.
	/// </summary>
	[System.Serializable]
	public class WeaponGlowData
	{
		public EKnightType m_Type;
		public RData m_WeaponFx;
		public List<FXColor> m_WeaponFxColorList;
	}
	public float m_SpeedPercent = 0.1f;
	public float m_DefensePercent = -0.15f;
	public RData m_JawsFx;
	public RData m_ClawFx;
	public float m_ClawFxDuration = 2.0f;
	public RData m_BleedingFx;
	public float m_MechGlowFxDurationOffset = 2f;
	public int m_DOTFlatDamage = 500;
	public float m_DOTDamagePercent = 0.1f;
	public float m_DOTDuration = 5.0f;
	public float m_DOTTick = 1.0f;
	public List<WeaponGlowData> m_WeaponGlowDataList;
	public float m_MagicLoopFadeIn;
	public float m_MagicLoopFadeOut = 0.5f;
	public string m_MagicLoopSfx = "LionOutcomeMagicLoop";
	public string m_ClawHitSfx = "LionOutcomeClawHit";
}
