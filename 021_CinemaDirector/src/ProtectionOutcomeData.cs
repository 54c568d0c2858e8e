/*
 * Inspector settings for the protection outcome: effects, the loop sound and its fade, damage
 * reduction and reflection ratios, and the trail wait.
 */
using UnityEngine;
using BelmeZa;

public class ProtectionOutcomeData : OutcomePhaseData
{
    [Header("VFX")]
    public RData m_ActivateFx;
    public RData m_ImpactFx;
    
    [Header("SFX")]
    public string m_LoopSfx = "ProtectionOutcomeLoop";
    public float m_LoopSfxFadeDuration = 0.5f;
    
    [Header("Effect")]
    [Range(-1, 0)]
    public float m_DamageReductionRatio = -0.5f;
    [Range(0, 1)]
    public float m_DamageReflectedRatio = 0.5f;

    public float m_ActivateFxTrailWait = 0.1f;
}
