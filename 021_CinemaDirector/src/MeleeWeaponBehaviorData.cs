/*
 * Tunable values for MeleeWeaponBehavior: the throw interval, axe damage radius, flight and
 * fade-out times, travel distance, launch delay and sideways spacing of the paired axes, the
 * flight curve, FX, impact colours and sound names.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeleeWeaponBehaviorData : BehaviorPhaseData
{
    public float m_DelayBetweenThrow    = 0.75f;
    public float m_AxeDamageRadius      = 4.0f;
    public float m_AxeDuration          = 1.5f;
    public float m_AxeFadeoutDuration   = 1.0f;
    public float m_AxeTravelDistance    = 12.0f;
    public float m_DelayBetweenAxes     = 0.1f;
    public float m_OffsetBetweenAxes    = 2.0f;
    
    public AnimationCurve   m_AxeCurve;
    
    public BelmeZa.RData m_AxeFX;
    public BelmeZa.RData m_ImpactFX;
    
    public List<FXColor>    m_ImpactFXColors;
    
    public string           m_AxeAppear_SFX = "MeleeBehaviorAppear_SFX";
    public string           m_AxeHit_SFX    = "MeleeBehaviorHit_SFX";
}
