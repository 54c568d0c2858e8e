/*
 * Tuning values for the bull race power: hit damage and knock-up, the number and timing of
 * stampede passes, FX colours and prefabs.
 */
using System.Collections.Generic;
using BelmeZa;

using UnityEngine;

public class BullRaceData : PowerData
{
	[Header("Hit Values")]
	public int m_FlatDamage;
	public float m_DamageAP;
	public float m_KnockUpStrength;

	[Header("Behaviour Values")]
	[Tooltip("Number of times a stampede passes")]
	public int m_NumOfPasses;
	[Tooltip("Delay between each stampede")]
	public float m_StampedeDelay;
	[Tooltip("Amount of time a stampede takes to get from one end of the screen to the other")]
	public float m_CrossingTime;

	public List<FXColor> m_CastingColours = new List<FXColor>();
	public List<FXColor> m_ImpactColours = new List<FXColor>();

	// Prefabs
	public RData m_GenImpactFX;
	/// <summary>
	/// The two stampede prefabs alternate pass by pass, starting with left to right.
	/// </summary>
	public RData m_LeftToRightStampedeFX;
	public RData m_RightToLeftStampedeFX;
	public RData m_CastFX;
	public RData m_ActivateFX;
}
