/*
 * Tuning values read by RangedWeaponOutcome. Durations and delays are in seconds because they feed
 * WaitForSeconds, and the aura and bullet-hell effects live for their duration plus their fadeout.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class RangedWeaponOutcomeData : OutcomePhaseData
{
	public Range m_DamageZoneRadius;
	public float m_MechAuraDuration = 20.0f;
	public float m_MechAuraFadeoutDuration = 1.0f;
	public RData m_MechAuraFX;
	public List<FXColor> m_MechAuraFXColors;
	public RData m_MechGlowFX;
	public float m_BulletHellDuration = 20.0f;
	public float m_BulletHellFadeoutDuration = 1.0f;
	public RData m_BulletHellFX;
	public RData m_FlaresFX;
	public RData m_ImpactFX;
	public float m_DelayBetweenDamage = 0.2f;
	public string m_OutcomeLoop_SFX = "RangedOutcomeLoop_SFX";
	public string m_OutcomeFire_SFX = "RangedOutcomeFire_SFX";
	public string m_OutcomeHit_SFX = "RangedOutcomeHit_SFX";
	
}
