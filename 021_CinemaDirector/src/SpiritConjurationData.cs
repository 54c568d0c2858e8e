/*
 * Inspector-edited settings for the spirit conjuration: FX references, a hidden appear-sound name,
 * glow colours, fog layout and timing, and fear length.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritConjurationData : ConjurationPhaseData
{
    [Header("Fx List")]
    public RData m_CastFX;
    public RData m_FogFX;
    public RData m_GenFearFX;
    public RData m_FearIconFX;

    [HideInInspector]
    public string m_AppearSFX = "SpiritConjurationAppear_SFX";

    public List<FXColor> m_FXColors = new List<FXColor>();

    [Header("Fog Options")]
    public float m_FogDuration = 4f;
    /// <summary>
    /// Subtracted from m_FogDuration to get the fade start time, which is 3 s with these defaults.
    /// </summary>
    public float m_FogFadeoutTime = 1f;
    public int m_NumOfFogPoints = 4;
    /// <summary>
    /// Min and max bound the distance band from the centre in which each fog point is placed.
    /// </summary>
    public float m_MinFogPointRange = 3f;
    public float m_MaxFogPointRange = 3.1f;

    [Header("Effect Options")]
    public float m_FearDuration = 10f;
}
