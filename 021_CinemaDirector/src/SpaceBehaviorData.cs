/*
 * Tuning values for the space behavior phase: FX assets, sound names, projectile count and damage,
 * zone damage and tick, radius and timings.
 */
using BelmeZa;
using UnityEngine;

public class SpaceBehaviorData : BehaviorPhaseData
{
	public RData m_VoidFx = null;
	public RData m_ProjectileFx = null;
	public AnimationCurve m_ProjectileAnimation = null;
	public RData m_HitFx = null;
	public string m_AppearSfx = "SpaceBehaviorAppear";
	public string m_LaunchSfx = "SpaceBehaviorLaunch";
	public string m_HitSfx = "SpaceBehaviorHit";
	/// <summary>
	/// The behavior fires this many plus one projectiles.
	/// </summary>
	public int m_ProjectileCount = 10;
	public int m_ProjectileFlatDamage = 500;
	public float m_ProjectileDamageRatio = 2.0f;
	public int m_EffectZoneFlatDamage= 500;
	public float m_EffectZoneDamageRatio = 2.0f;
	public float m_EffectZoneTick = 0.5f;
	public float m_VoidFxRadius = 1.75f;
	/// <summary>
	/// Seconds a projectile takes to reach its target; m_ProjectileDuration is the lifetime given
	/// to its FX.
	/// </summary>
	public float m_ProjectileSpeedDuration = 1.0f;
	public float m_ProjectileDuration = 1.5f;
	public float m_HitFxDuration = 2.0f;
}
