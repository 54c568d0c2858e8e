/*
 * Tuning values for the banana bomb's effects, damage, healing, radius and sky glow.
 */
using BelmeZa;

public class BananaBombData : PowerData
{
    public RData m_SkyGlow;
    public RData m_GiantBanana;
    public RData m_GiantExplosion;
    public RData m_BananaObj;
    public RData m_SmallExplosion;

    public int m_BananaBombFlatBaseDamage = 10;
    public float m_BananaBombAttackPowerPercent = 100f;
    /// <summary>
    /// Split over the five small bananas, at 0.03 each.
    /// </summary>
    public float m_BananaBombHealingPerc = .15f;
    public float m_ExplosionRadius = 5f;
    public float m_SkyGlowDuration = 3;
}
