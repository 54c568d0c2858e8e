/*
 * Tuning values for HyperKick: FX references, weapon FX colour, projectile speed, cooldown and
 * trail delay, kick radius, knock-up strength and three damage settings.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Holds all the data for the HyperKick power.
/// </summary>
public class HyperKickData : PowerData 
{
    public RData m_AuraFX;
    public RData m_ExplosionFX;
    public RData m_LandingFX;
    public RData m_ProjectileLeftFX;
    public RData m_ProjectileRightFX;

    public Color m_WeaponFXColor = Color.red;

    public float m_ProjectileSpeed = 15.0f;
    public float m_KickRadius = 1.0f;
    public float m_KnockUpStrength = 30.0f;
    public float m_ProjectileCooldown = 2.0f;
    public float m_ProjectileTrailDelay = 1.0f;

    public int m_FlatBaseDamage = 26;
    public float m_AttackPowerModifier = 4.0f;
    public float m_AttackDmgModifier = 0.5f;
}
