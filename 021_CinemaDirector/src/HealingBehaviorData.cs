/*
 * Inspector settings for the healing behavior: blast timing and radius, health restored, effect
 * references and the behavior sound name.
 */
using UnityEngine;
using BelmeZa;

public class HealingBehaviorData : BehaviorPhaseData
{
	public float m_BlastDuration;
	public float m_BlastFadeoutDuration;
	public float m_BlastRadius;
	public float m_HealthRecovered;

	public RData m_Blast_FX;
	public RData m_HitFX;
	public RData m_HealingFX;
	public RData m_HealingCrossFX;

	public string m_Behavior_SFX = "HealingBehavior_SFX";
}
