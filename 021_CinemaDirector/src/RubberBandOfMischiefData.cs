/*
 * Inspector tuning for the rubber band power: effects, damage and knockback, sound names, how far
 * ahead of the caster the band spawns and how far it stretches.
 */
using UnityEngine;
using BelmeZa;

public class RubberBandOfMischiefData : PowerData {
	[Header("VFX")]
	public RData m_RubberFx;
	public RData m_AuraFx;
	public RData m_ImpactFx;
	public RData m_InitialImpactFx;

	public int m_FlatDamage = 50;
	public float m_AttackPower = 4.0f;
	public float m_KnockBackExplosionForce = 30.0f;
	public float m_KnockBackExplosionRadius = 2.0f;

	[Header("SFX")]
	public string m_AppearSfx = "RubberBandOfMischiefAppear";
	public string m_RubberAppearSfx = "RubberBandOfMischiefRubberAppear";
	public string m_HitSfx = "RubberBandOfMischiefHit";

	[Header("Rubber")]
	public float m_SpawningDistance = 3.0f;
	/// <summary>
	/// The inspector slider keeps this between 1 and 50.
	/// </summary>
	[Range(1, 50)]
	public float m_RubberMaxDistance = 5.0f;

}
