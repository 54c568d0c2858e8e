/*
 * Holds the tunable settings for the toxic behaviour phase: sound names, fx references, the pool
 * damage tick and radius, and projectile timing, damage, arc height range and throw distance.
 */
using UnityEngine;
using BelmeZa;

public class ToxicBehaviorData : BehaviorPhaseData
{
  public string m_AppearSfx = "ToxicBehaviorAppear";
  public string m_LaunchSfx = "ToxicBehaviorLaunch";
  public string m_LandSfx = "ToxicBehaviorLand";
  public RData m_PoolFx;
  public RData m_ProjectileFx;
  public RData m_ImpactFx;
  public RData m_GroundSplashFx;
  public float m_PoolDamageTick = 0.5f;
  /// <summary>
  /// Seconds between launches after the first one. The first launch waits m_WaitPoolFx instead.
  /// </summary>
  public float m_ProjectileCooldown = 0.4f;
  public float m_WaitPoolFx = 1f;
  public float m_PoolFxRadius = 9;
  public int m_ProjectileFlatDamage = 100;
  public float m_ProjectileAttackPowerPercent = 1f;
  /// <summary>
  /// A projectile is launched only while the phase has more than this many seconds left.
  /// </summary>
  public float m_ProjectileFxDuration = 1.6f;
  public float m_ProjectileDuration = 1.3f;
  public float m_ProjectileFxRadius = 2f;
  public float m_ProjectileMinY = 5f;
  public float m_ProjectileMaxY = 10f;
  public float m_ProjectileDistance = 10f;
  public AnimationCurve m_AnimationCurveY;
  public AnimationCurve m_AnimationCurveXZ;
  public float m_ImpactFxDuration = 4f;
  public float m_ImpactFxFadeDuration = 3f;
}
