/*
 * Inspector settings for the sound outcome: aura and explosion effects, the loop sound and its
 * fade-out, the four effect ratios and the explosion duration.
 */
using BelmeZa;
using UnityEngine;

public class SoundOutcomeData : OutcomePhaseData
{
    [Header("Vfx")]
    public RData                        m_AuraFx;
    public RData                        m_ExplosionFx;
    [Header("Sfx")]
    public string                       m_LoopSfx 			= "SoundOutcomeLoop";
    public float                        m_LoopSfxFadeOut 	= 0.5f;
    [Header("Effect")]
    public float                        m_SpeedEffectRatio 	= 0.1f;
    public float                        m_CriticalEffectRatio = 0.1f;
    public float                        m_AttackEffectRatio = 0.1f;
    public float                        m_DefenseEffectRatio = -0.1f;
    public float                        m_ExplosionFxDuration = 2.0f;
}
