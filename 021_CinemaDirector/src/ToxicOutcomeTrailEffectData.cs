/*
 * Holds the settings for the toxic trail effect: extra linger time, DoT hit rate, duration and
 * damage, hit sound and fx, and trail colours.
 */
using System.Collections.Generic;
using BelmeZa;

public class ToxicOutcomeTrailEffectData : TrailEffectData
{
  /// <summary>
  /// Seconds the trail stays after it stops dropping colliders.
  /// </summary>
  public float m_TrailDurationAdded = 3f;
  public float m_HitFrequency = 1f;
  public float m_FxTrailFadeIn = 1.5f;
  public string m_HitSfx;
  public RData m_HitFx;
  public List<FXColor> m_HitFxColorArray;
  public RData m_DoTFx;
  public List<FXColor> m_DoTFxColorArray;
  public FXColor[] m_TrailFxColorArray;

  public float m_EffectDuration;
  public float m_DropFrequency;
  public int m_Damage;
  public EPower m_PowerID;
}
