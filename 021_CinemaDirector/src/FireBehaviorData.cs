/*
 * Tuning for FireBehavior: explosion and activation effects, the time a wave takes to grow to
 * m_ExplosionMaxRadius, knockback, the wave sound and the per-wave camera shake.
 */
using BelmeZa;
using UnityEngine;

public class FireBehaviorData : BehaviorPhaseData
{
	[Header("VFX")]
	public RData m_FireExplosionRData;

	public RData m_FireActivationRData;

	public float m_CooldownDuration = 1f;

	public float m_RemainingDurationNeeded = 2f;

	public float m_ExplosionMaxRadius = 20f;

	public float m_ExplosionKnockback = 40f;

	public string m_WaveAppearSfx = "FireBehaviorWaveAppear_SFX";

	[Header("Cam Shake")]
	public float m_CamShakeDuration = 0.4f;

	public float m_CamShakeIntensity = 90f;

	public float m_CamShakeDamping = 0.97f;

	public float m_FireExplosionDuration = 1f;
}
