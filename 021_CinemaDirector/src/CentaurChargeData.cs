/*
 * Tuning for a centaur charge power: flat damage and attack-power percent, leap timings, jump
 * count and leap range, rotation and jump speed, impact range, knockback strength, a camera shake
 * and four effect references.
 */
using UnityEngine;
using BelmeZa;

public class CentaurChargeData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage                               = 0;
    public float m_APPercent                              = 0;

    [Header("Timing Settings")]
    public float m_CentaurLeapCooldown;
    public float m_CentaurStartLeapTiming;
    public float m_CentaurLeapTiming;

    [Header("Centaur Settings")]
    public int m_MaxJumps;
    public float m_RotateSpeed;
    public float m_MinLeapRange;
    public float m_MaxLeapRange;
    public float m_ImpactRange;
    public float m_KnockbackStr;
    public float m_CentaurJumpSpeed;
    public CamShake m_CamShake                            = null;

    /// <summary>
    /// The header text is only line breaks, which sets the effect references apart in the inspector
    /// without a label.
    /// </summary>
    [Header("\n\n")]
    public RData m_HitFX                                  = null;
    public RData m_CentaurFX                              = null;
    public RData m_CastFX                                 = null;
    public RData m_ImpactFX                               = null;
}
