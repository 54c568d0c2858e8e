using BelmeZa;
using UnityEngine;

/// <summary>
/// Holds the data of the HydrasBlast power.
/// </summary>
public class HydrasBlastData : PowerData 
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;

    [Header("Behaviour Settings")]
    public float m_AttackDuration;
    public float m_CooldownBetweenAttacks;

    /// <summary>
    /// This is the range after the initial enemy hit.
    /// </summary>
    [Tooltip("This is the range after the initial enemy hit.")]
    public float m_MaxBeamRange;

    public RData m_CastingFX;
    public RData m_HydraFX;
    public RData m_BeamFX;
    public RData m_ShockFX;
}
