/*
 * Inspector settings for the demon eye power: effect references, damage, range, charge time and
 * slow values, sound names, and the element effect's offset, delay and angle limits, each with a
 * default.
 */
using System;
using BelmeZa;
using UnityEngine;

public class DemonEyeData : PowerData
{
    [Header("VFX")]
    public RData m_SlowFx;
    public RData m_CastingFx;
    public RData m_ElementFx;
    public RData m_ExplosionFx;

    [Header("Logic Data")]
    public int m_FlatDamage = 75;
    public float m_AttackPercent = 8;
    public float m_AttackRange = 6;
    public float m_AttackChargingTime = 5f;
    public float m_SlowEffect = -0.75f;

    [Header("SFX")]
    public string m_AppearSfx = "DemonEyeAppear";
    public string m_ChargeSfx = "DemonEyeCharge";
    public float m_ChargeSfxFadeOut = 0.25f;
    public string m_ExplosionSfx = "DemonEyeExplosion";
    public Vector3 m_ElementFxOffset = new Vector3(0, 0, -10f);
    public float m_ElementFxDelay = 0.75f;
    /// <summary>
    /// The Range keeps each limit within 1 to 180 degrees, matching a symmetric clamp on angles
    /// expressed in -180..180.
    /// </summary>
    [Range(1f, 180f)]
    public float m_ElementFxXClamp = 55f;
    [Range(1f, 180f)]
    public float m_ElementFxYClamp = 55f;
    public float m_ExplosionFxDuration = 2.0f;
}
