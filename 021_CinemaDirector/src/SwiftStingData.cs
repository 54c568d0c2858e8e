/*
 * Tuning values for Swift Sting: FX references, base and per-bounce attack-power percentages,
 * knockback force, maximum bounce count and projectile speed.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Different data the power uses
/// </summary>
public class SwiftStingData : PowerData
{
    public RData m_FX_Activate;
    public RData m_FX_Icon;
    public RData m_FX_Impact;

    public int m_FlatBaseDamage = 10;
    public float m_InitialAttackPowerPrecent = 0.25f;
    public float m_BounceAttackPowerPercent = 0.1f;
    public float m_KnockbackForce = 2;
    public int m_NbEnnemiesMax = 10;
    public float m_FoxSpeed = 0.05f;
}
