/*
 * Data-only asset: camera shake settings, explosion radius and FX, direct damage and a burn's tick
 * damage, each as a flat base plus a percent, a hit frequency, and the bomb's distance.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Bomb Blast power.
/// </summary>
public class BombBlastData : PowerData
{
    public float m_CamShakeIntensity;
    public float m_CamShakeDamping;
    public float m_CamShakeDuration;
    public float m_ExplosionRadius;
    public RData m_ExplosionFX;
    public float m_DirectDamagePercent;
    public int m_DirectFlatBaseDamage;
    public float m_HitFrequency;
    public RData m_BurnFX;
    public float m_TickBurnDamagePercent;
    public int m_TickBurnDotBaseDamage;
    public RData m_BombFX;
    public float m_Distance;
}
