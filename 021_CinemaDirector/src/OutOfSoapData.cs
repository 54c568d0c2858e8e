/*
 * Serialized tuning for the smoke power: color lists for its casting, puff, aura and trail
 * effects, flat damage and attack power, aura radius and tick frequency, effect delays, fear
 * duration, radius and range, and the effect resources.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

[System.Serializable]
public class OutOfSoapData : PowerData {

	public List<FXColor> m_CastingFXColors = new List<FXColor> ();
	public List<FXColor> m_SmokePuffFXColors = new List<FXColor> ();
	public List<FXColor> m_SmokeAuraFXColors = new List<FXColor> ();
	public List<FXColor> m_SmokeTrailFXColors = new List<FXColor> ();
	
	public int m_FlatBaseDmg = 25;
	public float m_AttackPower = 1f;
	
	public float m_AuraRadius = 3f;
	public float m_TickFrequency = 1f;	
	
	public float m_SmokePuffDelay = 0.5f;
	public float m_SmokeAuraDelay = 0.5f;
	
	public float m_FearDuration = 3f;
	public float m_FearRadius = 5f;
	public float m_FearRange = 6f;
	
	public RData m_CastingFX;
	public RData m_SmokePuffFX;
	public RData m_SmokeAuraFX;
	public RData m_SmokeTrailFX;


}
