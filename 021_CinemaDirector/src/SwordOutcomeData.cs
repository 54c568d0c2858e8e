/*
 * Inspector settings for the sword outcome: buff and weapon glow FX, sword orbit values and hit
 * FX.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SwordOutcomeData : OutcomePhaseData {

    public List<FXColor> m_AuraColors = null;

    public List<FXColor> m_WeaponColors = null;

    public RData m_AuraFX = null;

    public List<RData> m_WeaponsFX = null;

    public RData m_SwordFx = null;
    public RData m_SwirlFx = null;

    public RData m_HitFx = null;

    public float m_BuffDuration = 20f;

    public float m_DamageMultiplier = 1f;

    public float m_SwordFxDurationOffset = 1f;

    /// <summary>
    /// Degrees per second added to the orbit angle.
    /// </summary>
    public float m_SwordFxRevolutionSpeed = 180;

    public float m_SwordFxMaxDistance = 5f;

    /// <summary>
    /// Seconds taken to go from the centre to m_SwordFxMaxDistance.
    /// </summary>
    public float m_SwordFxMovingAwayDuration = 1.3f;
}
