/*
 * Tuning values that GeneralMagmar reads from its enemy data: speeds, durations, ranges, forces
 * and effect references for each attack.
 */
using BelmeZa;
using UnityEngine;

public class GeneralMagmarData : EnemyData
{
    public float m_WhirlwindSpeed = 0.5f;
    public float m_WhirlwindDuration = 7.0f;
    public float m_WhirlwindDizzyDuration = 3.0f;
    public float m_WhirlwindRange = 2.0f;
    /// <summary>
    /// Added to m_KnockbackStunDuration to give how long the whirlwind collider stays off after a
    /// hit.
    /// </summary>
    public float m_WhirlwindKnightInvicibleDuration = 0.5f;
    public float m_KnockbackStunDuration = 1.0f;
    public float m_WhirlwindKnockbackForce = 20.0f;
    public float m_MightyBlowKnockbackForce = 20.0f;
    public float m_MightierBlowKnockbackForce = 20.0f;
    /// <summary>
    /// These have no default, so they are 0 unless set, and MightyBlowHit then lands only at zero
    /// distance.
    /// </summary>
    public float m_MightyBlowRange;
    public float m_MightierBlowRange;
    public float m_MightinessMoveSpeedAdd = 2.0f;
    public float m_VaccumRotSpeed = 90.0f;

    public float m_RockRipperRotateTime = 3.0f;
    public float m_RockRipperWaitTime = 3.0f;
    public float m_RockRipperGoToCornerSpeed = 400.0f;
    public float m_RockRipperBladeSpeed = 5.0f;
    public float m_RockRipperBladeDist = 10.0f;

    public RData m_FXRockRipper;
    public RData m_FXRockRipperBlade;
    public RData m_FXWhirlwindIn;
    public RData m_FXWhirlwind;
    public RData m_FXMightyBlowWeaponTrail;
    public RData m_FXMightyBlowImpact;
    public RData m_FXMightiness;
    public RData m_FXVaccum;
    public RData m_FXWeaponTrailVaccum;
}
