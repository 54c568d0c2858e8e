using UnityEngine;
using BelmeZa;

/// <summary>
/// Tuning of the Champion Of Chivalry power.
/// </summary>
public class ChampionOfChivalryData : PowerData
{
    public RData m_ActivateFX;
    public RData m_SwordsCrossedFX;
    public int m_FlatDamage;
    public float m_CritDamageMultiplier;
    public float m_CritChanceModifier;
    public Color m_WeaponFXColor;
}
