/*
 * Tuning values read by CentipedePower: tick damage, an explosion and knockback that grow with
 * each chained enemy, follow and slow settings, and FX.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class CentipedeData : PowerData {

    [Header("DoT Settings")]
    public int m_DoTFlatDamage;
    public float m_DoTAPPercent;
    public float m_DotHitFrequency;

    [Header("Explosion Settings")]
    public int m_ExplosionBaseDamage;
    public float m_ExplosionBaseAP;
    public float m_BaseKnockbackStr;
    public float m_KnockbackIncrement;

    [Header("Behaviour Settings")]
    public CamShake m_CamShake;
    public float m_FollowDistance;
    public float m_EnemyMoveSpeed;
    public RData m_TrailFX;
    public RData m_GenericExplosion;
    public RData m_PouffFX;    

    /// <summary>
    /// Indexed by knight type in CentipedePower.GetSpecificWeaponFX: Axl, Aaron, Clay, Lance and
    /// Macy in slots 0 to 4.
    /// </summary>
    public RData[] m_WeaponGlow = new RData[5];
    public List<FXColor> m_WeaponColors = new List<FXColor>();
}
