/*
 * Tuning values for the Swiss Cheese power: sound names, FX references, spawn distance, landing
 * knockback, firing timing, and the projectile's damage, impact area and slow effect.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Holds all the data about the swiss cheese power
/// </summary>
public class SwissCheeseData : PowerData
{
    // Sounds
    public string m_Fall_SFX;
    public string m_Land_SFX;
    public string m_CheeseFire_SFX;
    public string m_Hit_SFX;

    // FX
    public RData m_CheeseFX;
    public RData m_CheeseAuraFX;
    public RData m_CheeseBallFX;
    public RData m_GroundImpactFX;
    public RData m_ExplosionFX;
    public RData m_CheesePuddleFX;
    public RData m_CheeseBurstFX;
    
    /// <summary>
    /// Minimum distance from the caster at which GetSpawnPosition places the cheese during a fight.
    /// </summary>
    public float m_AppearRadius = 5f;

    // Ground Impact and Knockback on summon
    public float m_GroundImpactDuration = 1.5f;
    public float m_GroundImpactForce = 1f;
    public float m_GroundImpactRadius = 10f;

    // Fire
    public float m_ExplosionDuration = 1f;
    /// <summary>
    /// Seconds waited between shots, not shots per second.
    /// </summary>
    public float m_FireRate = 2f;
    public float m_FireStartDelay = 0.5f;

    // Projectile
    public float m_ProjectileLifetime = 2f;
    public float m_ProjectileSpeed = 10f;
    public int m_ProjectileDamageBase = 25;
    public float m_ProjectileDamageAttackpercent = 1.25f;
    public float m_ProjectileImpactRadius = 1.5f;
    public float m_ProjectileImpactDuration = 1f;
    public float m_ProjectileEffectDuration = 3f;
    /// <summary>
    /// Negative by default; it passes through GetNegatifEffect before becoming the slow's speed
    /// multiplier.
    /// </summary>
    public float m_ProjectileEffectSpeedMultiplyer = -0.5f;
    public Color m_ProjectileEffectColor = Color.yellow;
}
