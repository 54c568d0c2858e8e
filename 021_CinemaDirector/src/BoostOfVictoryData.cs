/*
 * Tuning values for the Boost of Victory power: per-kill heal, damage and size increments, the
 * size cap, scale timings, and the FX and sound names it plays. The constructor sets the defaults.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class BoostOfVictoryData : PowerData
{
    public int m_FlatBaseDamage;

    /// <summary>
    /// Each kill heals this fraction of max HP, so 0.03 of 1000 max HP restores 30.
    /// </summary>
    public float m_StackHealRatio;
    public float m_StackDamageRatio;
    public float m_StackBiggerRatio;

    [Range(0.0f, 100f)]
    public float m_MaxScale;

    public float m_ScaleUpDuration;
    public float m_ScaleDownDuration;

    public RData m_ActivateFX;

    public RData m_GenericFX;
    public List<FXColor> m_GenericCasting_Color;
    public RData m_AuraFX;
    public RData m_ImpactFX;
    public RData m_GrowFX;

    public string m_LoopSFX;

    public string m_AppearSFX;
    public string m_GrowSFX;

    public BoostOfVictoryData()
    {
        this.m_FlatBaseDamage = 25;
        this.m_StackHealRatio = 0.03f;
        this.m_StackDamageRatio = 0.4f;
        this.m_StackBiggerRatio = 0.2f;
        this.m_ScaleUpDuration = 1f;
        this.m_ScaleDownDuration = 0.5f;
        this.m_MaxScale = 2.5f;
    }
}
