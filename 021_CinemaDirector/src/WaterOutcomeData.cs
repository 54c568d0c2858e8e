/*
 * Inspector-tuned values for the water outcome: shield FX, sounds, damage reduction and healing.
 */
using UnityEngine;

public class WaterOutcomeData : OutcomePhaseData
{
    public BelmeZa.RData m_WaterShieldFX;
    public BelmeZa.RData m_SphereAppearFX;
    public string m_SphereAppearSFX = "OutcomeWaterSphereAppear_SFX";
    public string m_HealLoopSFX = "OutcomeMagicLoop_SFX";
    public float m_DamageReductPercent = .2f;
    public float m_HealthRegenPercent = 3;
    /// <summary>
    /// Seconds between heals, used for the heal coroutine's wait.
    /// </summary>
    public float m_HealFrequency = 1;
}
