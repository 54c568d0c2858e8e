/*
 * Tuning for FeatherBehavior: effects, the fountain hit radius, its fade-out time and the sound
 * names it plays.
 */
using BelmeZa;

public class FeatherBehaviorData : BehaviorPhaseData
{
	public RData m_FeatherBehaviorFX;

	public RData m_ImpactPuffFX;

	public float m_FountainRadius = 6f;

	public float m_FountainFadeoutDuration = 1f;

	public string m_FeatherAura_Appear_SFX = "FeatherAura_Appear_SFX";

	public string m_FeatherAura_Hit_SFX = "FeatherAura_Hit_SFX";
}
