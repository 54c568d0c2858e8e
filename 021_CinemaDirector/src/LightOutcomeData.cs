/*
 * Tuning for the light outcome: impact, bounce-back and heal effects, the loop sound and its
 * fade-out, the share of damage reflected, heal ratio and tick, and effect durations.
 */
using BelmeZa;
using UnityEngine;

public class LightOutcomeData : OutcomePhaseData
{
	public RData m_BounceBackFx = null;
	
	public RData m_ImpactFx = null;

    public FXColor[] m_ImpactFXColorArray = null;

	public RData m_HealFx = null;

    public string m_LoopSfx = "LightOutcomeLoop";

    public float m_LoopSfxFadeOut = 0.5f;

	/// <summary>
	/// At 0.5, half of each hit taken is sent back to the hitter.
	/// </summary>
	public float m_ReflectedDamageRatio = 0.5f;

	public float m_HealEffectRatio = 0.015f;
	
	public float m_HealEffectTick = 1f;

	public float m_BounceBackFxDuration = 2f;

	public float m_ImpactFxDuration = 2f;
}
