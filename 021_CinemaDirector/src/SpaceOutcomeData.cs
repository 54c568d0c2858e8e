/*
 * Tuning for the outcome phase: projectile and explosion FX, explosion colors, damage, sound
 * names, fall time, the interval between drops and spawn and hit radii.
 */
using BelmeZa;
using UnityEngine;

public class SpaceOutcomeData : OutcomePhaseData 
{
	public RData m_ProjectileFx = null;
	public RData m_ExplosionFx = null;
	public FXColor[] m_ExplosionFxColorArray = null;
	public Color m_DamageColor = Color.yellow;
	public string m_AppearSfx = "SpaceOutcomeAppear";
	public string m_ExplodeSfx = "SpaceOutcomeExplode";
	public float m_ProjectileFallDuration = 0.6f;
	/// <summary>
	/// Seconds between drops; the drops continue until the phase ends.
	/// </summary>
	public float m_ProjectileCooldown = 3f;
	public float m_ProjectileHitZoneRadius = 3f;
	/// <summary>
	/// Drops are placed within this radius of the caster; m_ProjectileHitZoneRadius sets the damage
	/// area around each landing.
	/// </summary>
	public float m_ProjectileSpawnZoneRadius = 5f;
	public float m_ExplosionFxDuration = 2f;
}
