/*
 * Tuning for the thorns power: FX, direct and poison damage, tick rate, poison duration, collider
 * range and speed.
 */
using UnityEngine;
using BelmeZa;

public class RippingThornsData : PowerData {
	/// <summary>
	/// Filled in at cast time by RippingThornsPower.
	/// </summary>
	[HideInInspector]
	public CharacterController m_Caster;

	public RData m_PowerFX;
	public RData m_ThornFX;
	public RData m_ShieldFX;
	public RData m_Collider;

	public int m_FlatBaseDmg = 100;
	public int m_FlatDotDmg = 25;
	public float m_PowerAttackPercent = 6.25f;
	public float m_DotAttackPercent = 0.5f;
	public float m_TickFrequency = 1.0f;
	public float m_PoisonDuration = 5.0f;
	public float m_PowerRange = 3.0f;
	public float m_ColliderSpeed = 3.0f;
}
