/*
 * Tuning asset for the chicken behaviour: egg and zone effects, sound names, egg spacing in
 * seconds, zone radius and egg lifetime.
 */
using UnityEngine;
using BelmeZa;

public class ChickenBehaviorData : BehaviorPhaseData
{
	public RData m_EggFallFX;
	public RData m_ImpactZoneFX;
	public string m_FallSFX = "ChickeBehaviorFall_SFX";
	public string m_HitSFX = "ChickenBehavior_Hit";
	public string m_AuraSFX = "ChickenAuraAppear_SFX";
	public float m_EggSpawnFrequency = 1.5f;
	public float m_ImpactZoneRadius = 6;
	public float m_EggPersistanceDuration = 3;
}
