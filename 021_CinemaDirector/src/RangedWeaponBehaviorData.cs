/*
 * Inspector settings for the ranged behavior: camera shake, aura, area, volley and impact effects,
 * aura colours, the appear sound, durations with fade-outs, the damage interval and the damage
 * radius.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class RangedWeaponBehaviorData : BehaviorPhaseData
{
    public CamShake m_VolleyCameraShake;
    public RData m_MechAuraFX;
    public RData m_AoeFX;
    public RData m_VolleyFX;
    public RData m_ImpactFX;

    public List<FXColor> m_MechAuraFXColors;

    public string m_BehaviorAppear_SFX = "RangedBehaviorAppear_SFX";

    public float m_MechAuraDuration = 4;
    public float m_MechAuraFadeoutDuration = 1;

    public float m_AoeDuration = 4;
    public float m_AoeFadeoutDuration = 1;

    public float m_VolleyDuration = 4;
    public float m_VolleyFadeoutDuration = 1;

    /// <summary>
    /// Seconds between damage pulses in DamageBurst.
    /// </summary>
    public float m_DelayBetweenDamage = 0.2f;

    public float m_DamageZoneRadius = 10;
}
