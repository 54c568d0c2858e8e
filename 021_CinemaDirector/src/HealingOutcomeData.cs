/*
 * Inspector defaults for the healing outcome: the per-tick heal and its duration, the
 * critical-health threshold, the recovered amount, the knockback, effect timing and the cooldown.
 */
using System;

public class HealingOutcomeData : OutcomePhaseData
{
    public BelmeZa.RData m_HealingFX;
    public BelmeZa.RData m_CriticalHealFX;
    public float m_HealPerTick = 0.4f;
    public float m_HealTick = 1.0f;
    public float m_HealingDuration = 20.0f;
    public float m_HealingFadeoutDuration = 1.0f;
    /// <summary>
    /// A fraction of max HP, compared against HP / MaxHP.
    /// </summary>
    [UnityEngine.Range(0.0f, 1.0f)]
    public float m_CriticalHealthLevel = 0.5f;
    public float m_CriticalHealthRecovered = 0.2f;
    public float m_CriticalKnockbackRadius = 8.0f;
    public float m_CriticalKnockbackForce = 50.0f;
    public float m_CriticalHealDuration = 2.0f;
    public float m_CriticalHealFadeoutDuration = 1.0f;
    public float m_CriticalHealCooldown = 3.0f;
    public string m_CriticalHeal_SFX = "HealingOutcomeCriticalHeal_SFX";

}
