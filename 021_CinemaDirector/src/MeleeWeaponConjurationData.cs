/*
 * Tunable values for MeleeWeaponConjuration: the stun length, the phalanx charge, fade-out and
 * impact timings, the start distance, the charge curve, and the aura, phalanx and impact FX, with
 * the aura colours and the appear sound name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeaponConjurationData : ConjurationPhaseData
{
    public float                   m_StunDuration               = 10.0f;
    
    public float                   m_PhalanxDuration            = 2.0f;
    public float                   m_PhalanxFadeoutDuration     = 1.0f;
    public float                   m_PhalanxHitDuration         = 1.0f;
    public float                   m_PhalanxHitFadeoutDuration  = 0.5f;
    public float                   m_PushBackForce              = 25.0f;
    public float                   m_PhalanxChargeDuration      = 3.0f;
    public float                   m_PhalanxChargeStartDistance = 12.0f;
    
    /// <summary>
    /// The curve is evaluated at elapsed time / m_PhalanxDuration. Its output is the fraction of
    /// the way to the centre, which Vector3.Lerp clamps to 0..1.
    /// </summary>
    public AnimationCurve   m_PhalanxChargeSpeed;

    public BelmeZa.RData m_MechCastingFX;
    public List<FXColor>    m_MechCastingFXColors;
    
    public BelmeZa.RData m_PhalanxFX;
    public BelmeZa.RData m_PhalanxImpactFX;

    public string           m_PhalanxAppear_SFX  = "MeleeConjurationAppear_SFX";
}
