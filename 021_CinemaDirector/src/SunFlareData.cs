/*
 * Holds the tuning for Sun Flare: burn damage over time, blindness miss chance and duration, the
 * timing of the white screen flash, and the glare FX.
 */
using UnityEngine;

using BelmeZa;

public class SunFlareData : PowerData {
    [Header("DoT Values")]
    public int m_FlatBurnDamage = 0;

    public float m_APBurnDamage = 0f;
    public float m_BurnDamageFrequency;

    public float m_BurnDuration;

    [Header("Blindness Values")]
    public float m_MissChance;

    public float m_BlindDuration;

    [Header("White Screen Flare Effect")]
    [Tooltip("The amount of time after the power is activated before the screen turns white")] 
    public float m_WhiteFlareDelay;

    [Tooltip("Duration of the white screen")]
    public float m_WhiteFlareDuration;

    public RData m_SunGlareFX;
}
