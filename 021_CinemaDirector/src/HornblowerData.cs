/*
 * Tuning for a hornblower power: effect references and colours, sound names, intro length, time
 * between blows, speed modifier, fear duration, knockback range, force and height, delay before
 * the collider turns on, and appear radius.
 */
using UnityEngine;
using System.Collections.Generic;

using BelmeZa;

public class HornblowerData : PowerData
{
    public RData m_ActivateFX;
    public RData m_GlowFX;
    public RData m_ImpactFX;
    public RData m_PixelTrailFX;
    public RData m_SoundWaveFX;
    public RData m_MusicBurstFX;

    public List<FXColor> m_FXColors;

    public string m_AppearSFX;
    public string m_ActivateSFX;
    public string m_EpicSoundSFX;

    public float m_IntroDuration = 2.0f;
    public float m_BlowFequence = 4.0f;
    public float m_SpeedModifier = 0.25f;
    public float m_FearDuration = 4.0f;

    public float m_KnockBackRange = 8.0f;
    public float m_KnockBackForce = 100.0f;
    public float m_KnockBackHeight = 1.0f;

    public float m_DelayBeforeColliderActive = 0.5f;
    public float m_AppearRadius = 5.0f;
}
