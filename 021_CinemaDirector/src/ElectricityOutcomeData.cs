/*
 * Tuning for the electrocute aura: FX references, the effect range, the FX spawn range, the total
 * duration and the delay between hits.
 */
using BelmeZa;

public class ElectricityOutcomeData : OutcomePhaseData
{
    public RData m_DomeFX;
    public RData m_ImpactFX;
    public RData m_LightningFX;

    public float m_EffectRange = 20f;
    public float m_SpawnRange = 8f;
    public float m_EffectDuration = 20f;
    public float m_HitDelay = 1f;

    public ElectricityOutcomeData()
        : base()
    {
    }
}
