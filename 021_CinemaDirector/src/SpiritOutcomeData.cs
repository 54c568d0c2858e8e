/*
 * Inspector-edited settings for the spirit outcome: FX references, hidden sound names, glow
 * colours, and the dome's vulnerability, tick interval and fade timing.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SpiritOutcomeData : OutcomePhaseData
{
    [Header("Fx List")]
    public RData m_CastFX;
    public RData m_ShieldFX;
    public RData m_ImpactFX;

    [HideInInspector]
    public string m_LoopSFX = "SpiritOutcomeLoop_SFX";
    [HideInInspector]
    public string m_DomeHitSFX = "SpiritOutcomeHit_SFX";

    public List<FXColor> m_OutcomeColorList = new List<FXColor>();

    [Header("Outcome Params")]
    public float m_VulnerabilityPercent = .5f;
    public float m_DomeHitDelay = 1f;
    public float m_VulnerabilityDuration = 10f;
    /// <summary>
    /// Subtracted from the phase duration to get when the dome FX starts fading.
    /// </summary>
    public float m_DomeFadeOut = 5f;
}
