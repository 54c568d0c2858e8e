/*
 * Inspector settings for the clock behaviour: its FX, durations, damage radius and sound names.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TimeBehaviorData : BehaviorPhaseData {

    public List<FXColor> m_ClockDamageColors = null;

    public RData m_Clock_FX = null;
    public RData m_TickFX = null;

    public float m_BehaviorDuration = 10f;

    public float m_BehaviorFadeoutDuration = 2f;

    /// <summary>
    /// Radius around the behaviour inside which enemies take damage on each clock tick.
    /// </summary>
    public float m_ClockDamageRadius = 10f;

    /// <summary>
    /// Names passed to the audio manager for the appear sound and for each hit.
    /// </summary>
    public string m_BehaviorAppear_SFX = "TimeBehaviorAppear_SFX";
    public string m_BehaviorHit_SFX = "TimeBehaviorHit_SFX";
}
