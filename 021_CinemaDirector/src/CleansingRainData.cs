/*
 * Holds the tuned values for Cleansing Rain: effect references, beam colors, beam timing, flat
 * damage and its rate, dome radius, healing amount and rate, attack power and sound names.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// The Cleansing Rain.
/// </summary>
public class CleansingRainData : PowerData
{
    public RData m_ActivateFX;
    public RData m_RainFX;
	public RData m_SkyBeamFX;
    /// <summary>
    /// CleansingRainPower reads element 0 for the beam start color, so this list must not be empty.
    /// </summary>
    public List<FXColor> m_SkyBeamFXColors;
    public RData m_DomeFX;
    public RData m_SparkDmgFX;
    public float m_BeamDuration = 2.0f;
    public int m_FlatBaseDmg = 25;
    public float m_DamageFrequence = 1.0f;
    public float m_DomeRadius = 4.0f;
    public float m_HealPer = 0.02f;
    public float m_HealFrequence = 1.0f;
    public float m_AP = 1.0f;
    public string m_LoopSFX = "CleansingRain_Loop_SFX";
    public string m_ActiveSFX = "CleansingRain_Active_SFX";
}
