/*
 * Serialized settings for the standing ovation power: hit values, the random gap between flashes,
 * effect references, flash radius, timings and sound names.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System;

[Serializable]
public class StandingOvationData : PowerData
{
    public int                          m_FlatDamage            = 0;
    public float                        m_AttackPower           = 0f;

    /// <summary>
    /// Read by FlashEnemies each time a flash fires, to pick the wait before the next flash.
    /// </summary>
    public Range                        m_DelayBetweenFlash;

    public RData                        m_CastingFX;
    public List<FXColor>                m_CastingFXColors;

    public RData                        m_HologramFX;
    public RData                        m_HalosFX;
    public RData                        m_FlashFX;

    /// <summary>
    /// Radius around each flash inside which enemies are hit and blinded.
    /// </summary>
    public float                        m_FlashRadius           = 2;
    /// <summary>
    /// Seconds before Fadeout stops the flashes; the last halo replay starts one second earlier.
    /// </summary>
    public float                        m_EffectiveDuration     = 10;
    public float                        m_CastingDuration       = 2;
    public float                        m_CastingFadeoutDuration= 1;
    public float                        m_HoloDuration          = 2;
    public float                        m_HoloFadeoutDuration   = 1;
    public float                        m_BlindDuration         = 2;

    public string                       m_Appear_SFX            = "Appear_SFX";
    public string                       m_Loop_SFX              = "Loop_SFX";
    public string                       m_Blind_SFX             = "Blind_SFX";
}
