/*
 * Tuning for the light conjuration: appear sound, confusion effect and its duration, flash timing,
 * and the distance ahead of the caster where it appears.
 */
using BelmeZa;
using UnityEngine;

public class LightConjurationData : ConjurationPhaseData
{
	public string m_AppearSfx = "LightConjurationAppear";

	public RData m_BlindConfuseFx = null;

	public float m_EffectDuration = 10f;
	
	public float m_FlashDuration = 0.66f;

	public float m_FlashDelay = 0.3f;

	public float m_EnergyBallFxOffset = 3f;
}
