/*
 * Inspector settings for FoodBehavior: effect references, explosion delay, knockback and range,
 * and sound names.
 */
using UnityEngine;
using BelmeZa;

public class FoodBehaviorData : BehaviorPhaseData 
{
	public RData m_CauldronFX;
	public RData m_BurstFX;
	public RData m_GreenGenBurstFX;

	/// <summary>
	/// Seconds before the explosion. This is also the cauldron effect's lifetime.
	/// </summary>
	public float m_CauldronExplosionDelay = 2.5f;
	public float m_KnockbackStrength = 10f;
	public float m_ExplosionRange = 5f;

	public string m_AppearSFX = "FoodBehaviorAppear_SFX";
	public string m_CauldronBurstSFX = "FoodBehaviorExplode_SFX";
}
