/*
 * Tuning values for the glue power, read by LivingGluePower and passed on to its blob and puddles.
 * With the defaults, the blob waits 0.1 s into each 1.067 s bounce cycle, then travels for the
 * 0.967 s that remain, and its impact fires at 95 percent of that travel.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class LivingGlueData : PowerData {
    [Header("Element Data")]
    public AnimationCurve m_XZAnimationCurve = null;

    [Header("VFX")]
    public RData m_CastingFx = null;
    public FXColor[] m_CastingFxColorArray = null;
    public RData m_ElementFx = null;
    public RData m_FloorImpactFx = null;
    public RData m_EnemyImpactFx = null;
    public List<FXColor> m_EnemyImpactFxColorArray = null;

    [Header("DOT Data")]
    public int m_DOTFlatDamage = 25;
    public float m_DOTAttackPercent = 1.0f;
    public float m_DOTHitFrequency = 1.0f;
    /// <summary>
    /// Serves both as the radius in which each puddle looks for enemies and as the range for the
    /// fallback landing spot around the caster.
    /// </summary>
    public float m_DOTRange = 2.0f;
    public float m_ElementInitialDelay = 0.5f;
    public float m_ElementJumpDelay = 0.1f;
    public float m_ElementJumpDuration = 1.067f;
    public float m_ElementImpactDelay = 0.95f;

    [Header("SFX")]
    public string m_AppearSfx = "LivingGlueAppear";
    public string m_BounceSfx = "LivingGlueBounce";
    public string m_GroundHitSfx = "LivingGlueGroundHit";

    public float m_ElementFxDurationOffset = 1.35f;
    public float m_FloorImpactFxDurationOffset = 0.1f;
}
