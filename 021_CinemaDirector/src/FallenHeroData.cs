/*
 * Tuning values for the Fallen Hero power: FX references, explosion damage, timings, and healing
 * split across particles.
 */
using BelmeZa;

[System.Serializable]
public class FallenHeroData : PowerData
{
    public CamShake m_CamShake;

    public RData m_HealParticle;
    public RData m_SkyGlowFX;
    public RData m_ActivateFX;
    public RData m_AuraFX;
    public RData m_ExplosionFX;
    public RData m_GlowFX;

    // Damage data
    public int m_FlatBaseDmg = 100;
    public float m_AttackPowerPercent = 10f;
    public float m_ExplosionRange = 5f;

    public float m_DelayBeforeExplosion = 2f;

    /// <summary>
    /// Total heal fraction; 0.25 split over five particles gives 0.05 per particle.
    /// </summary>
    public float m_HPPercent = 25f / 100f;
    public int m_NbOfParticles = 5;

    public float m_ShrinkSpeed = 2f;
    public float m_ReviveDelay = 2f;
}
