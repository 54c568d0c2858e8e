/*
 * Tuning for FireOutcome: fireball and impact effects, spawn interval and radius around the
 * caster, explosion radius, knockback, fall impulse and two sound names.
 */
using BelmeZa;

public class FireOutcomeData : OutcomePhaseData
{
	public RData m_FireballRData;

	public RData m_FireImpactRData;

	public float m_FireballFrequency = 1f;

	public float m_SpawningRadius = 5f;

	public float m_FireballExplosionRadius = 1f;

	public float m_FireballKnockback = 15f;

	public float m_FireballFallSpeed = 2f;

	public string m_BallAppearSfx = "FireOutcomeBallAppear_SFX";

	public string m_BallHitSfx = "FireOutcomeBallHit_SFX";
}
