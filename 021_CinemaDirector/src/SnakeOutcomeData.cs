/*
 * Tuning values for SnakeOutcome. m_DrainRatio is the share of hit damage returned to the caster
 * as healing, and m_ProjectileCooldown is the seconds between shots. The moving data goes to each
 * projectile's Init, with oscillation capped at 45 degrees in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SnakeOutcomeData : OutcomePhaseData
{
	public Color m_AttackColor = Color.yellow;
	public float m_DrainRatio = 0.1f;
	public float m_ProjectileCooldown = 3f;
	public float m_ProjectileFadeOut = 2f;
	public float m_HealFxDuration = 0.8f;
	public float m_HealFxFadeDelay = 0.8f;
	[Header("Projectile Moving Data")]
	public float m_ProjectileSpeed = 50f;
	public float m_ProjectileRadius = 2.5f;
	[Range(0f, 45f)]
	public float m_ProjectileMaxAngleOscillation = 20f;
	public float m_ProjectileAngleOscillationIncrementation = 45f;
	[Header("SFX")]
	public string m_HitSfx = "SnakeOutcomeHit";
	public string m_LoopSfx = "SnakeOutcomeLoop";
	public float m_LoopSfxFadeOut = 0.5f;
	public string m_ProjectileSfx = "SnakeOutcomeProjectile";
	[Header("VFX")]
	public RData m_ProjectileFx;
	public RData m_HealFx;
	public RData m_HitFx;
	public List<FXColor> m_HitFxColorList;
}
