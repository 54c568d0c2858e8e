/*
 * Holds the lion of bravery's tuning: critical and damage multipliers, flat base damage, sound
 * fade time, weapon glow color, a target field, and FX references for the lion, the generic
 * rise-up cast and each knight.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class LionOfBraveryData : PowerData 
{
	public float m_CriticalMultiplier;
	public float m_DamageMultiplier;
	public float m_SoundFadeTime = 1.0f;
	public Color m_WeaponFXColor = Color.green;
	public int m_FlatBaseDamage;
	public CharacterController m_Target;

	public RData m_LionFX;
	public RData m_GenericRiseUpCastingFX;
	public List<FXColor> m_GenericRiseUpCastingColor; //Control the color of the cast (generic particle)
	public RData m_AaronFX;
	public RData m_AxlFX;
	public RData m_ClayFX;
	public RData m_LanceFX;
	public RData m_MacyFX;
}
