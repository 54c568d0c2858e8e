/*
 * Inspector-edited settings for the animal behavior phase: FX references, camera shake, sound
 * names, glow colours, first-impact damage, and the gorilla's timing and squish values.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimalBehaviorData : BehaviorPhaseData
{
    public BelmeZa.RData m_GenAoeFX;
	public BelmeZa.RData m_MechGlowFX;
    public BelmeZa.RData m_GorrilaFX;
	[Header("Camera Options")]
	public CamShake m_CamShake;

    [HideInInspector]
    public string m_FallSFX = "AnimalBehaviorFall_SFX";
    [HideInInspector]
    public string m_HitSFX = "AnimalBehaviorLand_SFX";

    [Header("FX Colours")]
	public List<FXColor> m_ColorFXList = new List<FXColor>();
    [Header("Initial Fall Impact Stats")]
	public int m_FlatSmashDMG = 2;
	public float m_SmashDMGPercent = 0.3f;

    [Header("Gorilla Options")]
	public float m_GorillaFadeOut = 2.0f;
	/// <summary>
	/// Seconds before the first impact; m_GorillaSmashDelay sets the spacing of the later smashes.
	/// </summary>
	public float m_ImpactDelay = 0.3f;
	public float m_GorillaSmashDelay = 0.3f;
	public float m_SquishDuration = 1.0f;
	public float m_SquishRange = 4.31f;



}
