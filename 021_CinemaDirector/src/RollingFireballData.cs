/*
 * Rolling Fireball settings: the burn FX, damage-over-time frequency and damage, the burn effect
 * values, and the ball's offset from its target, 0.5 units below it by default.
 */
using BelmeZa;
using UnityEngine;

public class RollingFireballData : PowerData
{
	public RData	m_BurnFX;

	public float	DamageFrequency;
	public int 		m_ExplosionFlatBaseDamage	= 10;
	public float 	ExplosionAttackPowerPercent;
	public float 	ExplosionHitRadius;

	public float 			BurnEffectDuration;
	public float 			BurnEffectHitFrequency;
	public int 				m_BurnDotBaseDamage			= 10;
	public float 			BurnEffectHitAttackPowerPercent;
	public Vector3			m_OffsetBall				= new Vector3(0, -0.5f, 0);
}
