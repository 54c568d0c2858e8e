/*
 * Inspector settings for FoodConjuration: effect references, trail colours, and the distance,
 * knock-up, range and pull strength.
 */
using UnityEngine;
using BelmeZa;

public class FoodConjurationData : ConjurationPhaseData
{
	public RData m_ConjurFX;
	public RData m_TrailFX;
	public RData m_MechGlowFX;
	public FXColor[] m_MechCastColorArray;

	/// <summary>
	/// Distance along the mech's forward axis to the impact point.
	/// </summary>
	public float m_FWDDistanceFromMech = 1.2f;
	public float m_KnockupStrength = 10f;
	public float m_AttractionRange = 10f;
	public float m_AttractionStrength = 10f;

	public string m_AppearSFX = "FoodConjurationAppear_SFX";
}
