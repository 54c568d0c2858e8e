/*
 * Inspector-tuned settings for the rotten apple power. Damage, slow, heal, timing and effect
 * references are read by the puddle and the apple launch. m_HitFrequency sets the tick for both
 * healing and damage over time.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class RavagingRotData : PowerData 
{
    [Header("DoT Settings")]
	public int m_FlatDamage;
	public float m_APPercent;
    public float m_SlowPercent;
	public float m_DotDuration;
    public float m_PuddleRange;

    [Header("Volcano Settings")]
    public float m_AppleRangeMIN;
    public float m_AppleRangeMAX;
    public float m_AppleHeightLaunchOffset;

    [Header("Heal Settings")]
    public float m_HealAmount;

    [Header("Timing Settings")]
    public float m_StartPowerDelay;

    [Tooltip("Used for the tick on both the Healing effect and the DOT")]
    public float m_HitFrequency; 
    public float m_LaunchAppleInterval; 
    public float m_PuddleLifetime; 
    public float m_SpurtDelay;
    public float m_BasketDissolutionTime;

    [Header("\n\n")]
    public List<FXColor> m_AuraColours;
    public RData m_AuraFX;
	public RData m_BasketFX;
	public RData m_AppleFX;
	public RData m_PuddleFX;
    public RData m_IconFX;
    public RData m_VolcanoFX;
    public RData m_PoisonFX;
    public RData m_BasketAuraFX;

    /// <summary>
    /// Scales the attack power percent of the puddle damage when the caster is not a knight. The
    /// default of 0.5 halves it.
    /// </summary>
    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;
}
