using UnityEngine;
using BelmeZa;

/// <summary>
/// Tuning of the Charging Attack power.
/// </summary>
public class ChargingAttackData : PowerData
{
    public Color m_WeaponFXColor;
    public int m_DamageMultiplier;
    public RData m_SwirlFX;
    public float m_ChargeCooldown;
}
