/*
 * Holds the settings for the toxic outcome phase: hit, area, trail and damage-over-time fx, the
 * poison tick and radius, and the looping and hit sounds.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class ToxicOutcomeData : OutcomePhaseData
{
  #region VFX
  [Header("VFX")]
  public RData m_HitFx;
  public List<FXColor> m_HitFxColorArray;
  public RData m_DoTFx;
  public RData m_AOEFx;
  public RData m_TrailFx;
  /// <summary>
  /// Seconds between poison damage ticks.
  /// </summary>
  public float m_PoisonTick = 0.5f;
  /// <summary>
  /// Radius around the caster's visual position in which enemies are poisoned.
  /// </summary>
  public float m_AOERadius = 5f;
  #endregion VFX

  #region SFX
  [Header("SFX")]
  public string m_LoopSfx = "ToxicOutcomeLoop";
  /// <summary>
  /// Seconds over which the loop fades when the phase ends normally.
  /// </summary>
  public float m_LoopSfxFadeOut = 3f;
  public string m_PoisonSfx = "ToxicOutcomePoison";
  #endregion SFX

  #region VFX Fade
  public float m_DoTFxFade = 1f;
  #endregion VFX Fade

}
