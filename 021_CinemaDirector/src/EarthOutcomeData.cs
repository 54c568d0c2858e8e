/*
 * Holds the tuning for the earth outcome: armor FX, hit FX and colors, armor timing, damage and
 * speed factors, and sound names. EarthOutcome reads the FX and both durations directly, and hands
 * the whole object to the armor effect.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class EarthOutcomeData : OutcomePhaseData
{
    public RData m_EarthOutcomeFX;
    public RData m_HitFX;

    public List<FXColor> m_HitFXColor;

    public float m_StoneArmorDuration = 20f;
    /// <summary>
    /// This value is added to the armor duration to give the FX lifetime, and it also sets the
    /// sound fade time.
    /// </summary>
    public float m_StoneArmorFadeoutDuration = 1f;
    public float m_ReceivedDamageMultiplier = 0.5f;
    public float m_SpeedLoss = 0.1f;

    public string m_StoneArmorAppear_SFX = "StoneArmor_Appear_SFX";
    public string m_StoneArmorHit_SFX = "StoneArmor_Hit_SFX";
    public string m_StoneArmorLoop_SFX = "EarthShield_MagicLoop_SFX";

    public EarthOutcomeData()
        : base()
    {
    }
}
