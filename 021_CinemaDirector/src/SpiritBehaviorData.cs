/*
 * Inspector settings for a spirit power: FX references, sound names, FX colors, tombstone timing,
 * ghost motion curves, and ghost launch, travel and heal parameters. Ghosts launch either at a
 * fixed delay or at random intervals between a minimum and a maximum.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class SpiritBehaviorData : BehaviorPhaseData
{
    [Header("Fx List")]
    public BelmeZa.RData m_CastFX;
    public BelmeZa.RData m_TombstoneFX;
    public BelmeZa.RData m_SpectreFX;
    public BelmeZa.RData m_ImpactFX;
    public BelmeZa.RData m_HealSphereFX;
    public BelmeZa.RData m_GenHealFX;

    /// <summary>
    /// HideInInspector hides these names from the inspector, but they are still serialized.
    /// </summary>
    [HideInInspector]
    public string m_TombstoneUpSFX    = "SpiritBehaviorAppear_SFX";
    [HideInInspector]
    public string m_ApparitionSFX     = "SpiritBehaviorSpirit_SFX";
    [HideInInspector]
    public string m_SpiritHitSFX      = "SpiritBehaviorHit_SFX";
    [HideInInspector]
    public string m_HealSFX           = "SpiritBehaviorHeal_SFX";

    // Colors
    public List<FXColor> m_FXColors = new List<FXColor>();

    // Behavior data
    [Header("Behavior Params")]
    public float m_TombstoneDisappearTime = 1.0f;

    [Header("Ghost Anim Options")]
    public AnimationCurve m_XCurve = null;
    public AnimationCurve m_YCurve = null;
    public AnimationCurve m_ZCurve = null;
    
    /// <summary>
    /// Seconds between ghost launches when m_GhostLaunchAtRandomInterval is false.
    /// </summary>
    public float m_GhostLaunchDelay = 2f;
    public float m_GhostTravelSpeed = 5f;
    public float m_ReturnHealPercent = 0.05f;
    /// <summary>
    /// Ghosts spawn this far above the tombstone's position.
    /// </summary>
    public float m_GhostLaunchPositionHeight = 1.5f;
    /// <summary>
    /// Maximum and minimum distances used for a random flight point when no enemy is present.
    /// </summary>
    public float m_GhostRandomFlyMAX = 7.0f;
    public float m_GhostRandomFlyMIN = 3.0f;

    [Header("Cool Params")]
    public bool m_GhostLaunchAtRandomInterval;
    public float m_MinGhostInterval;
    public float m_MaxGhostInterval = 5.0f;
}
