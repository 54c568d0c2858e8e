/*
 * Serialized tuning for a wasp missile power, with defaults: activation, wasp and explosion effect
 * references, projectile cap and spawn rate, wasp duration and range, projectile timing and
 * distance offsets, direct damage, poison damage, duration, frequency and chance, explosion
 * duration and end fade.
 */
using UnityEngine;
using BelmeZa;

public class WaspMissileData : PowerData
{
    public RData m_FXActivate;
    public RData m_FXWasp;
    public RData m_FXExplosion;

    public int m_MaxProjectileCount = 8;
    public float m_WaspSpawnRate = 2f;
    public float m_WaspDuration = 20f;

    public float m_PowerRange = 10;

    public float m_ProjectileAttackDuration = 0.75f;
    public float m_ProjectilMinDistanceOffset = 2;
    public float m_ProjectilMaxDistanceOffset = 4;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 0.5f;


    public int m_PoisonDotBaseDamage = 10;
    public float m_PoisonAttakPowerPercent = 0.5f;

    public float m_PoisonDuration = 5f;
    public float m_PoisonFrequency = 1f;

    public float m_PoisonChanceToApplied = 0.5f;


    public float m_ExplosionDuration = 1.5f;

    public float m_FadeTimeBeforePowerEnding = 1f;
}
