using UnityEngine;
using BelmeZa;

/// <summary>
/// Tuning of the Chimera Of Courtesy power.
/// </summary>
public class ChimeraOfCourtesyData : PowerData
{
    public float m_HealingPercentage;
    public Color m_WeaponFXColor;
    public float m_DefenseBoost;
    public int m_PoisonFlatDamage;
    public float m_PoisonAttackBoost;
    public RData m_PoisonFX;
    public RData m_ChimeraFX;
}
