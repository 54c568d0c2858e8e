/*
 * Inspector settings for the Thundering Thrash power: damage, stacking, stun and shock timings,
 * stun stack bounds for boss casts, finishing delays, FX references and colours.
 */
using BelmeZa;
using UnityEngine;

/// <summary>
/// Thundering Thrash power data
/// </summary>
public class ThunderingThrashData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public EHitStrength m_HitStrength;
    [Header("Effect Settings")]
    public int m_MaxStacks;
    public float m_DotDuration;
    public float m_StunDuration;
    public float m_ShockInterval;
    public float m_ThrashRange;

    [Header("On Knight Settings *When cast by boss")]
    public int m_KnightStunStackMin;
    public int m_KnightStunStackMax;

    [Header("Power Behaviour")]
    public float m_IconFinishDelay;
    public float m_AuraFinishDelay;

    public RData m_AuraFX;
    public RData m_ElectrocuteFX;
    public RData m_LightningFX;
    public RData m_IconFX;
    public RData m_SmokeFX;
    public RData m_ShockBurstFX;

    /// <summary>
    /// Starts at 0.5 when the object is created; a serialized value replaces it.
    /// </summary>
    [Header("Boss Damage Ratio")] public float m_BossDmgRatio = 0.5f;
    public System.Collections.Generic.List<FXColor> m_FXColours = new System.Collections.Generic.List<FXColor>();
}
