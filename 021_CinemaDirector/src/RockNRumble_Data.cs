/*
 * Tuning data for RockNRumblePower, plus a struct bundling what one rock needs to explode: area
 * radius, impact and explosion FX, and hit sound.
 */
using UnityEngine;
using BelmeZa;

public class RockNRumbleData : PowerData {
	public RData m_ActivateFX;
	public RData m_StoneProjectileFX;
	public RData m_StoneExplosionFX;
	public RData m_ImpactFX;

	public string m_AppearSFX;
	public string m_FallSFX;
	public string m_HitSFX;
	public string m_LoopSFX;

	public float m_AOE_Radius = 2f;
	public float m_RiseSpeed = 10.0f;
	public float m_RiseAccelaration = 1.0f;
	public float m_FallingSpeed = 15.0f;

	public int m_FlatBaseDamage = 40;
	/// <summary>
	/// Used as the AttackPowerPercent of the shared rock HitData.
	/// </summary>
	public float m_AP = 3.0f;

	public float m_FallingRockFrequence = 2.0f; // Le temps entre chaque salves du power
}

/// <summary>
/// Being a struct, it is copied wherever it is passed, so each rock's Init receives its own copy.
/// </summary>
public struct RockNRumbleAttackData {
	public float m_AOE_Radius;
	public RData m_ImpactFX;
	public RData m_StoneExplosionFX;
	public string m_HitSFX;

	public RockNRumbleAttackData( float aAoeRadius, RData aImpactFX, RData aStoneExplosionFX, string aHitSFX) {
		m_AOE_Radius = aAoeRadius;
		m_ImpactFX = aImpactFX;
		m_StoneExplosionFX = aStoneExplosionFX;
		m_HitSFX = aHitSFX;

	}
}
