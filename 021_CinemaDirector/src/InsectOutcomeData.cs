/*
 * Insect outcome settings: sound names, shield timing and damage reduction, poison percent and
 * duration, the aura effect, and one weapon glow effect per knight type with shared glow colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class InsectOutcomeData : OutcomePhaseData
{
    public string m_InsectOutcomeAppear_SFX = "InsectOutcomeAppear_SFX";
    public string m_InsectOutcomeLoop_SFX = "InsectOutcomeLoop_SFX";
    public float m_ShieldDuration;
    public float m_ShieldFadeoutDuration;
    public float m_ShieldDamageReduction;
    public List<FXColor> m_WeaponGlowColors;
    public float m_PoisonDamagePercent;
    public float m_PoisonDuration;
    public BelmeZa.RData m_OutcomeFX;
    public BelmeZa.RData m_Clay_WeaponGlowFX;
    public BelmeZa.RData m_Macy_WeaponGlowFX;
    public BelmeZa.RData m_Aaron_WeaponGlowFX;
    public BelmeZa.RData m_Lance_WeaponGlowFX;
    public BelmeZa.RData m_Axl_WeaponGlowFX;
}
