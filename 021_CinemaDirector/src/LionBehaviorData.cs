/*
 * Tuning for the lion behavior: effects, bleed damage, duration and tick, claw height and
 * lifetime, area size and timing offset, fake-hit interval, loop fades and sound names.
 */
using BelmeZa;
using UnityEngine;

public class LionBehaviorData : BehaviorPhaseData
{
    public RData m_AOEFx = null;

    public RData m_ClawFx = null;

    public RData m_BleedingFx = null;

    public int m_DOTFlatAttack = 500;

    public float m_DOTAttackPercent = 0.1f;

    public float m_DOTDuration = 5.0f;

    public float m_DefaultClawFxY = 2.0f;

    public float m_AOERadius = 6.75f;

    /// <summary>
    /// LionBehavior uses this value, not m_AOERadius, as the range for finding enemies and placing
    /// fake claws.
    /// </summary>
    public float m_AOEDiameter = 13.5f;

    public float m_AOEDurationOffset = 2f;

    public float m_BleedingFrequency = 1f;
	
	public float m_FakeHitFrequency = 0.25f;

	public float m_ClawFxDuration = 1.5f;

    public float m_MagicLoopFadeIn = 0.5f;
    
    public float m_MagicLoopFadeOut = 0.5f;
    
    public string m_MagicLoopSfx = "LionBehaviorMagicLoop";

    public string m_ClawHitSfx = "LionBehaviorClawHit";
}
