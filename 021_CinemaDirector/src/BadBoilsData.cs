/*
 * Tuning data for the boils power: how many boils drop, the ring distances they spawn at around
 * the caster, explosion radius and timings, hit and poison damage, effects and sound names.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class BadBoilsData : PowerData
{
	public int m_DropQuantity = 5;
	
	// Hit
	public int m_HitFlatDamage = 50;
	/// <summary>
	/// Used as the AttackPowerPercent of the explosion hit.
	/// </summary>
	public float m_HitPercentDamage = 5;
	
	// Poison
	public int m_PoisonFlatDamage = 25;
	public float m_PoisonRatioDamage = 1;
	public float m_PoisonFrequency =1;
	public float m_PoisonDuration = 5f; 
	
	/// <summary>
	/// Each boil lands at a random distance between the min and max values from the caster.
	/// </summary>
	public float m_MinSpawnDistance = 5f;
	public float m_MaxSpawnDistance = 7.5f;
	
	public float m_ExplosionAOE = 2.8f;
	
	public float m_ActivateFXDuration = 5f;
	public float m_ElementSpawnDuration = 2.8f;
	public float m_ExplosionMaxSizeTime = 0.5f;
	public float m_ExplosionDisappearTime = 0.85f;

	public RData m_ElementObj;
	
	public RData m_ActivateFX;
	public List<FXColor> m_ActivateColor; 
	public RData m_ExplosionFX;
	public RData m_ElementFx;

	public string m_EmergesSFXLinkage = "BadBoils_Emerges_SFX";
	public string m_ExplodesSFXLinkage = "BadBoils_Explodes_SFX";
}
