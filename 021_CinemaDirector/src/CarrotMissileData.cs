/*
 * Tuning for CarrotMissilePower: the effects, each carrot's contact and explosion damage, the rain
 * spacing and carrot count, the explosion delay and range, the heal fraction, and how near a heal
 * particle gets before it fades.
 */
using UnityEngine;
using BelmeZa;

public class CarrotMissileData : PowerData
{
    public RData m_CarrotFX                 = null;
    public RData m_CastingFX                = null;
    public RData m_ExplosionFX              = null;
    public RData m_HealParticle             = null;

    public int m_FlatHitDmg                 = 25;
    public float m_HitAttackPower           = 1f;
    public int m_FlatExplosionDmg           = 50;
    public float m_ExplosionAttackPower     = 3f;
    public float m_CarrotFallCD             = 1f;
    public float m_DelayBeforeExplosion     = 1f;
    /// <summary>
    /// At the defaults, 8 carrots one second apart make the rain last about 8 s before the
    /// explosions.
    /// </summary>
    public int m_NbOfCarrots                = 8;
    public float m_HealPercent              = 0.3f;
    public float m_ExplosionRange           = 6f;
    public float m_ParticleArrivalDistance  = 1f;

    public float m_RainRange                = 10f;
}
