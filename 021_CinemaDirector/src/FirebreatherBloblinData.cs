/*
 * Tuning values read by FirebreatherBloblin: the cooldowns and ranges that gate its two attacks,
 * the fireball arc height, the breath hit frequency, and the effects used for the breath fire,
 * glow and mouth light.
 */
using UnityEngine;
using BelmeZa;

public class FirebreatherBloblinData : EnemyData
{
	public float m_DragonBreathCooldown;
	public float m_RangedAttackCooldown;
	public float m_DragonBreathStartRange;
	public float m_DragonBreathDuration;
	public float m_RangedAttackRange;
	public float m_FireBallBallisticHeight;
	public float m_DragonBreathHitFrequency;

	public RData m_DragonBreathFire;
	public RData m_DragonBreathGlow;
	public RData m_DragonBreathMouthLight;
}
