/*
 * Tuning for the water wall power: FX references, flat and ratio damage, activation time, wave
 * delay and travel time, and audio linkage names.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class WaterWallData : PowerData
{
    public RData m_ActivateFx;
    public List<FXColor> m_ActivateFxColor;

    public RData m_WaveFx;
    public RData m_WaveTrailFx;
    public RData m_WaveCrashFx;

    public int m_FlatDamage = 100;
    public float m_RatioDamage = 7.5f;
    public float m_ActivateDuration = 2f;

    /// <summary>
    /// Screen-width ratios for where the wave starts and ends. Values outside 0..1 lie off screen,
    /// so by default a left wave enters at -0.25 and stops at 0.75.
    /// </summary>
    public float m_LeftStartingPoint = -0.25f;
    public float m_LeftEndingPoint = 0.75f;

    public float m_RightStartingPoint = 1.25f;
    public float m_RightEndingPoint = 0.25f;

    public float m_WaveDelay = 1f;

    public float m_WaveTweenDuration = 2f;

    public string m_LoopingSfxLinkage = "WaterWall_Looping_SFX";
    public string m_CrashSfxLinkage = "WaterWall_Crash_SFX";
}
