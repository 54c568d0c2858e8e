/*
 * Inspector-set tuning for the squeeze wrench power: damage and hit strength, wrench animation and
 * timing, attraction, area range, knock-back, debris count, the effects it plays and their
 * colours.
 */
using System.Collections.Generic;
using BelmeZa;
using ObreVik;
using UnityEngine;

public class SqueezeWrenchData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public EHitStrength m_HitStrength;
    
    [Header("Wrench Behaviour")]
    public float m_WrenchAnimationSpeed;
    public float m_ExplosionDelay;
    public float m_WrenchCrackAppearSpeed;
    public float m_WrenchCrackAppearDelay;
    public float m_AttractionStrength;

    [Header("Aoe Settings")]
    public float m_AOERange;
    public float m_KnockBackStrength;
    public int m_DebrisAmount;
    
    public RData m_WrenchFX;
    public RData m_AuraFX;
    public RData m_BurstFX;
    public RData m_ExplosionFX;
    public RData m_DebrisFX;
    public RData m_ImpactFX;

    public List<FXColor> m_FXColours = new List<FXColor>();
}
