/*
 * Tuning data for a bell power: flat damage with attack percents for zero to all bells rung,
 * ranges, knockback strengths, bell spacing, camera shakes, timings and effect references.
 */
using BelmeZa;
using System;
using UnityEngine;

[Serializable]
public class ChromeBellData : PowerData
{
   [Header("Damage Settings")]
    public int m_FlatDamage;
    /// <summary>
    /// A bell dome uses this as the attack percent of its hit.
    /// </summary>
    public float m_NoBellsRungPercent;
    public float m_OneBellRungPercent;
    public float m_TwoBellsRungPercent;
    public float m_AllBellsRungPercent;

    [Header("Behaviour Settings")]
    public float m_IndvBellRange;
    public float m_HitKnockbackStr;
    public float m_BellKnockbackStr;
    public float m_MaxBellDistance;
    public float m_MinBellDistance;
    public CamShake m_BellsLandCamShake;
    public CamShake m_ExplosionBaseCamShake;

    [Header("Timing Settings")]
    public float m_ShadowDropBellTiming;
    public float m_GroundImpactDelay;
    /// <summary>
    /// Seconds a dome waits before it can hit a boss or elite again.
    /// </summary>
    public float m_BossHitCooldownDuration;

    [Header("\n\n")]
    public RData m_BellFX;
    public RData m_AuraFX;
    public RData m_BellAuraFX;
    public RData m_HitFX;
    public RData m_GroundImpactFX;
    public RData m_ShadowFX;
    public RData m_SynchFX;
    public RData m_BellBurstFX;

    public ChromeBellData()
	{

	}
}
