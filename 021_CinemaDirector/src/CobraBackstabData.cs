/*
 * Inspector settings for the Cobra Backstab power: damage as a flat value plus an AP percentage,
 * attack count, pacing and slow values, per-knight attack animation durations and FX references.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

#region COBRA BACKSTAB

public class CobraBackstabData : PowerData 
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    [Header("Other Settings")]
    public int m_MinNumOfAttacks;
    public float m_DelayBetweenTargets;
    public float m_SlownDownAmount;
    public float m_KnightMoveSpeed;

    /// <summary>
    /// One duration per knight character.
    /// </summary>
    [Header("Attack Animation Timing")]
    public float m_AxlAttAnimDur;
    public float m_ClayAttAnimDur;
    public float m_AaronAttAnimDur;
    public float m_LanceAttAnimDur;
    public float m_MacyAttAnimDur;
	
    public List<FXColor> m_FXColours = new List<FXColor>();
    public RData m_CastingFX;
    public RData m_CobraFX;
    public RData m_Gen_Slow_IconFX;
    public RData m_ImpactFX;
}
#endregion
