/*
 * Tunable settings for the tool behavior phase: strike timing and radii, effects, sounds and
 * projectile burst values.
 */
using UnityEngine;
using BelmeZa;

public class ToolBehaviorData : BehaviorPhaseData
{
	/// <summary>
	/// The length of m_AttackInterval sets the number of strikes; m_AttackRadius is read at the
	/// same index, so it needs at least as many entries.
	/// </summary>
	[Header("Hammer Data")]
	public float[] m_AttackInterval;

	public float[] m_AttackRadius;

	public float[] m_SquishDurationArray;

	[Header("VFX")]
	public RData m_ToolFx;

	public RData m_ImpactFx;

	public RData m_DestroyFx;

	public RData m_ProjectileFx;

	public AnimationCurve m_ProjectileAnimationCurve;

	[Header("SFX")]
	public string m_AppearSfx = "ToolBehaviorAppear";

	public string m_HitSfx = "ToolBehaviorHit";

	[Header("Projectile Data")]
	public int m_ProjectileCount = 20;

	public int m_ProjectileFlatDamage = 100;

	public float m_ProjectileDamagePercent = 1f;

	public float m_ProjectileFxSpeed = 30f;

	public float m_ProjectileFxRadius = 2f;

	public float m_ProjectileAccelerationTime = 0.5f;

	public float m_DestroyFxDuration = 1f;
}
