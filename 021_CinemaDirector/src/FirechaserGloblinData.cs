/*
 * Tuning for FirechaserGloblin: the trail and body fire effects, the trail hit frequency, the
 * swing cooldown in seconds, and defaults for the other trail and idle values.
 */
using UnityEngine;
using BelmeZa;

public class FirechaserGloblinData : EnemyData
{
	public RData m_FireRdata;
	public RData m_SelfFireData;
	public float m_IdleTriggerDist = 0.1f;
	public float m_FireTrailHitFrequency = 0.5f;
	public float m_FireTrailDuration = 1.5f;
	public float m_FireTrailStartDelay = 1f;
    public float m_AttackCooldown = 2.0f;
}
