/*
 * Inspector-edited settings for the animal conjuration phase: FX references, appear sound, fear
 * duration and radius, AoE placement, animal timing and casting glow colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalConjurationData : ConjurationPhaseData
{
    public BelmeZa.RData m_AoeFX;
	public BelmeZa.RData m_MechGlowFX;
	public BelmeZa.RData m_AnimalFX;

    [HideInInspector]
    public string m_AppearSFX = "AnimalConjurationAppear_SFX";
    
    [Header("Fear Settings")]
	public float m_FearDuration = 10;
	public float m_FearRadius = 5;
    [Header("Aoe related fx")]
	public float m_ImpactDistFromMech = 3.5f;
	public float m_AnimalTimeAppear;
	
    [Header("Animal Timing")]
	public float m_AnimalStartSpawnDelay = 1.0f;
    public float m_AnimalFadeout = 1.0f;

	public List<FXColor> mCastingColours = new List<FXColor>();

}
