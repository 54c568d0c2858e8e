/*
 * Inspector settings for the shockwave power: damage and hit strength, the shockwave count, range,
 * interval and knockback, plus the effects and their colour lists.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class BearTheBruntData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public EHitStrength m_HitStrength;

    [Header("Other Settings")]
    public int m_ShockwaveCount;
    public float m_ShockwaveRange;
    /// <summary>
    /// Seconds between shockwaves; BearTheBruntPower also derives the power duration from it.
    /// </summary>
    public float m_ShockwaveInterval;
    public float m_KnockbackStrength;
    public RData m_CastFX;
    public RData m_ImpactFX;
    public RData m_BearIconFX;
    public RData m_ShockwaveFX;
    public List<FXColor> m_CastFxColours = new List<FXColor>();
    public List<FXColor> m_HitFxColours = new List<FXColor>();
}
