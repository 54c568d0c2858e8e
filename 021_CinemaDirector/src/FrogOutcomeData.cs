/*
 * Inspector settings for the frog outcome buffs: FX references, glow colors, weapon glow assets
 * matched by name, buff amounts and sound names.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class FrogOutcomeData : OutcomePhaseData
{
	public RData m_GenMechHealFX;
	public RData m_GenMechGlowFX;
	public RData m_FrogOutFX;
	public List<FXColor> mGlowColours;
	/// <summary>
	/// FrogOutcome picks the first entry whose name contains the caster's knight type.
	/// </summary>
	public RData[] m_WeaponGlowArray;

	public float m_SpeedPercentIncrease = 0.15f;
	public float m_DEFPercentIncrease = 0.15f;
	public float m_CRITRateIncrease = 0.1f;

	public string m_AppearSFX = "FrogOutcomeAppear_SFX";
	public string m_FrogLoopSFX = "FrogOutcomeLoop_SFX";
}
