/*
 * Holds the tuning for the Stunning Showmanship clone: FX and spawn references, damage, stun,
 * movement, patrol and attack timing, and the number of dashes. The power fills m_Caster when it
 * unleashes.
 */
using UnityEngine;

using BelmeZa;

public class StunningShowmanshipData : PowerData {
	[HideInInspector]
	public KnightController m_Caster;

	public RData m_AllyAuraFX;
	public RData m_Clone;
	public RData m_ChargeFX;

	public int m_FlatBaseDamage = 50;
	public float m_AttackPowerPercent = 2f;

	public float m_StunDuration = 2f;

	public float m_PatrolRadius = 3f;

	public float m_AllySpeed = 4f;

	public float m_AllyDetectRange = 10f;

	public float m_TimeStayInPositionPatrol = 2f;
	public float m_AllyAttackFrequency = 2f;

	public float m_ChargeTime = 3f;
	public float m_AttackHitDelay = 0.2f;

	public float m_DashForce = 10f;

	public int m_NbOfAttacks = 3;
}
