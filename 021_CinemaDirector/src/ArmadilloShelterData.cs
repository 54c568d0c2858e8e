/*
 * Tuning for the shelter power: FX assets, activation FX lifetime, damage reduction, heal ratio
 * and tick, and sound names.
 */
using BelmeZa;

public class ArmadilloShelterData : PowerData
{
    public RData m_ActivateFX;
    public RData m_AuraFX;
    public float m_ActivateDuration;
    public float m_DamageReduceRatio;
    public float m_HealRatio;
    public int m_HealFequency;

    public string m_AppearSFX;
    public string m_LoopSFX;
}
