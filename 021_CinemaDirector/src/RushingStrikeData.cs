/*
 * Tuning for the rushing strike: effect references, rush impulse strength, range, damage and
 * knockback values.
 */
using UnityEngine;
using BelmeZa;

public class RushingStrikeData : PowerData {
	public RData m_ChargeFX;
	public RData m_ImpactFX;
	public RData m_TrailFX;
	public RData m_VortexFX;
	public RData m_RushingTrigger;
	public float m_RushSpeed = 100f;
	public float m_MaxRange = 10.0f;
	public int m_FlatBaseDamage = 10;
	public float m_KnockBackForce = 50.0f;
	public float m_AttackPercentModifierBoss = 2.0f;
}
