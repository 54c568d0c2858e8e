/*
 * Rocketship settings: FX, damage, slow strength, and the sizes of the slow and damage zones.
 */
using BelmeZa;
using UnityEngine;

public class RocketshipData : PowerData
{
	public RData			m_RocketFX;
	public RData 			m_SlowFX;
	public RData 			m_BigSlowFX;
	public int        		m_FlatDamage			= 100;
	public float			m_AttackPowerPercent	= 4f;
	public float 			m_SlowEffectPercent		= 0.15f;
	public float 			m_SlowZoneDiameter		= 4f;
	public float			m_DamageZoneDiameter	= 3f;
}
