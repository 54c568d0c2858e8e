/*
 * Inspector settings for EarthConjuration: the quake camera shake, the quake and charging effects,
 * the charging colors, the fade-out time, the stun duration and the sound name.
 */
using BelmeZa;
using System;
using System.Collections.Generic;

/// <summary>
/// Earth Conjuration Phase data.
/// </summary>
[Serializable]
public class EarthConjurationData : ConjurationPhaseData
{
	public CamShake m_EarthquakeCameraShake;
	public RData m_EarthConjurationFX;
	public RData m_MechCastingChargingFX;
	public List<FXColor> m_CastingFXColor;
	public float m_EarthquakeFadeoutDuration = 1f;
	public float m_StunDuration = 10f;

	public String m_Earthquake_SFX = "Earthquake_SFX";
}
