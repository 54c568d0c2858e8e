/*
 * Tunable values for MagicOutcome: sound names and loop fade-out, the shot cooldown, the explosion
 * FX, radius and colour sets, and the projectile's FX, flight time and the two curves that shape
 * its path.
 */
using UnityEngine;
using System;

public class MagicOutcomeData : OutcomePhaseData
{
	/// <summary>
	/// One entry is picked at random per explosion, and its whole colour array is applied to the
	/// explosion FX.
	/// </summary>
	[Serializable]
	public class MagicOutcomeExplosionColor
	{
		public FXColor[] m_ColorArray;
	}

	public string m_LoopSfx = "MagicOutcomeLoop";
	public float m_LoopSfxFadeOut = 1.0f;

	public string m_ProjectileSfx = "MagicOutcomeProjectile";

	public float m_CooldownDuration = 2.0f;

	public float m_ExplosionFxDuration = 2.0f;
	public float m_ExplosionFxRange = 2.0f;
	public BelmeZa.RData m_ExplosionFx;
	public MagicOutcomeExplosionColor[] m_ExplosionColorArray;

	public float m_ProjectileMinDistance = 1.0f;
	public float m_ProjectileMaxDistance = 9.0f;
	public float m_ProjectileMaxY = 5.0f;
	public float m_ProjectileFxTrajectoryDuration = 0.5f;
	public float m_ProjectileFxDuration = 0.6f;
	public BelmeZa.RData m_ProjectileFx;
	public AnimationCurve m_VerticalAnimationCurve;
	public AnimationCurve m_HorizontalAnimationCurve;
}
