/*
 * Tunables for striking backlash: colour lists and effect references for the casting, charge,
 * shock wave, hit and landing-smoke visuals, plus the damage, dash and knock values read by the
 * power and its collider.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class StrikingBacklashData : PowerData
{
    public List<FXColor> m_HitColors;
    public List<FXColor> m_CastingColors;
    public List<FXColor> m_PulseColor;
    public List<FXColor> m_ShockWaveColors;

    public RData m_CastingFX;
    public RData m_CastingBurstFX;

    public RData m_ChargeFX;
    public RData m_ShockWaveFX;
    public RData m_FlashFX;
    public RData m_HitFX;
    public RData m_SmokeFX;

    public int m_FlatBAseDmg = 50;
    public float m_AttackPower = 4;
    public float m_DashSpeed = 8;
    public float m_KnockUpForce = 4;
    /// <summary>
    /// Seconds between dashes. It also divides the power duration to cap the number of dashes.
    /// </summary>
    public float m_DashDelay = 2;
    public float m_RandomRadius = 10;
    /// <summary>
    /// Seconds between the knock-up and the downward push.
    /// </summary>
    public float m_KnockDownDelay = 0.5f;
}
