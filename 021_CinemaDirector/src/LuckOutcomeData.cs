/*
 * Settings for LuckOutcome: the casting and aura effects, looping and hit sounds, the hit effect
 * and its duration, and the critical chance bonus given to the caster.
 */
using BelmeZa;
using UnityEngine;

public class LuckOutcomeData : OutcomePhaseData
{
    public RData m_CastingFx;
    public FXColor[] m_CastingFxColorArray;
    public RData m_AuraFx;
    public string m_LoopSfx = "LuckOutcomeLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_HitSfx = "LuckOutcomeHit";
    public RData m_HitFx;
    public float m_CriticalChanceBonus = 1.0f;
    public float m_HitFxDuration = 0.6f;
}
