/*
 * Holds inspector tuning for the Cyclonic Strike power: knockback, fist heights, speed and
 * rotation values, spawn distance, hit rate per second, flat and attack-power damage, and effect
 * references.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Cyclonic Strike power.
/// </summary>
public class CyclonicStrikeData : PowerData
{
    public float m_KnockbackForce;
    public float m_FistExplosionHeight;
    public RData m_HitFX;
    public int m_FlatBaseDamage;
    public float m_AttackPowerPercent;
    public float m_HitRateInSec;
    public float m_FistHeight;
    public float m_FistSpeed;
    public float m_RotationRadius;
    public float m_RotationOffset;
    public float m_FistRotationSpeed;
    public float m_SpawnDistance;
    public RData m_SpawnFX;
    public RData m_FistFX;
}
