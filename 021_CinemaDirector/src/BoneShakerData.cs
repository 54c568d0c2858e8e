/*
 * Stores editor-set values for a two-impact power: flat damage and attack power percent for each
 * impact, knockback, ranges, charge and dash timing, slow-down and bullet time, plus FX references
 * and colours.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

//Data classes are used as a way to save lots of configurable variables from the editor
public class BoneShakerData : PowerData {
    [Header("First Impact Stats")]
    public int m_FirstFlatDamage;
    public float m_FirstAPPercent;
    [Header("2nd Impact Stats")]
    public int m_ScndFlatDamage;
    public float m_ScndAPPercent;
    [Header("Behavior Settings")]
    public CamShake m_CameraShake;
    public float m_EnemyPushbackRange;
    public float m_FirstKnockBackStrength;
    public float m_SecondKnockBackStrength;
    public float m_ChargingTime;
    public float m_SecondaryImpactRange;
    public float m_DashSpeed;
    public float m_MaxEmptyCharge;
    public float m_MinEmptyCharge;

    public float m_PushEnemyDownDelay;
    public float m_SlowDownDuration;
    public float m_BulletTime;

    [Header("Other things")]
    public RData m_CastFX;
    public RData m_FlashFX;
    /// <summary>
    /// Starts as an empty list rather than null before the editor fills it.
    /// </summary>
    public List<FXColor> m_FXColors = new List<FXColor>();
    public RData m_VortexFX;
    public RData m_HeroFX;
    public RData m_ImpactFX;
    public RData m_CrackFX;
    public RData m_TrailFX;
}
