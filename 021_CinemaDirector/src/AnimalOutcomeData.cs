/*
 * Inspector-edited settings for the animal outcome: icon, glow and per-mech weapon FX, sound
 * names, weapon glow colours, and the damage and speed multipliers.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalOutcomeData : OutcomePhaseData
{
    public BelmeZa.RData m_IconFX;
	public BelmeZa.RData m_MechGlowFX;
    public List<BelmeZa.RData> m_WeaponFXList;

    [HideInInspector]
    public string m_AppearSFX = "AnimalOutcomeAppear_SFX";
    [HideInInspector]
    public string m_LoopSFX = "AnimalOutcomeLoop_SFX";
	public List<FXColor> m_WeaponFXColoursList = new List<FXColor>();
	public float m_APUpPercent = 0.2f;
	public float m_SPDUpPercent = 0.2f;
}
