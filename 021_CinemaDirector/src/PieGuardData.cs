/*
 * Tuning data shared by the pie guard and its pies: FX and colour lists, pie damage, fire
 * interval, speed, lifetime and knight heal fraction, plus the caster that pies aim at and whose
 * hits they deal.
 */
using BelmeZa;

using System.Collections.Generic;


using UnityEngine;

public class PieGuardData : PowerData
{
    public RData m_ShootFX;
    public RData m_CastFX;
    public RData m_HitFX;
    public RData m_GuardFX;
    public RData m_PieFX;

    public List<FXColor> m_CastingColors;
    public List<FXColor> m_ShootingColors;

    public int m_FlatBaseDmg = 25;
    public float m_AttackPower = 1.0f;
    public float m_ShootFrequency = 1.0f;
    public float m_PieSpeed = 3.0f;
    public float m_PieDuration = 5.0f;
    public float m_HealPercent = 0.4f;
    public float m_SpawnAroundRadius = 8.0f;

    /// <summary>
    /// Set at runtime rather than in the inspector; both the aim and the hit data read it.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;
}
