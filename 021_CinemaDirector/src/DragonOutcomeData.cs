/*
 * Inspector settings for the dragon outcome: aura, per-knight weapon glows, the casting effect and
 * its colors, the loop sound name and fades, the damage percent, and effect fade durations.
 */
using System;
using BelmeZa;


public class DragonOutcomeData : OutcomePhaseData
{
	public RData m_AuraFx;
	public RData[] m_WeaponGlowArray;
	public RData m_CastingFx;
	public FXColor[] m_CastingFxColorArray;

	public String m_LoopSfx = "DragonOutcomeLoop";
	public float m_LoopSfxFadeIn = 0.5f;
	public float m_LoopSfxFadeOut = 0.75f;

	public float m_DamagePercent = 0.5f;

	public float m_AuraFxFadeDuration = 2f;
	public float m_GlowFxFadeDuration = 1f;

	public DragonOutcomeData() : base() { }
}
