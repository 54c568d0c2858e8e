/*
 * Holds the tuning values that ToadPower and ToadElement read: damage and hit radius, jump count,
 * timings, jump height and curve, sound names, and effect resources with their durations.
 */
using BelmeZa;
using UnityEngine;

public class ToadData : PowerData
{
	public BelmeZa.RData m_ActivateFx;
	public int m_FlatDamage = 100;
	public float m_RatioDamage = 6f;
	public float m_AttackRadius = 3f;
	public int m_JumpCount = 3;
	public string m_AppearSfx = "ToadPowerAppear";
	public string m_LandSfx = "ToadPowerLand";
	public string m_JumpSfx = "ToadPowerJump";

	public Vector3 m_ActivateFxEulerAngle = new Vector3(0f, -45f, 0f);
	/// <summary>
	/// The first jump waits m_FirstAttackDelay; every later jump waits m_AttackCooldown.
	/// </summary>
	public float m_FirstAttackDelay = 2.75f;
	public float m_AttackCooldown = 0.75f;
	public float m_ActivateFxFadeTime = 0.8f;
	/// <summary>
	/// m_MaxDuration is the length in seconds of one jump, not of the whole power.
	/// </summary>
	public float m_MaxDuration = 0.5f;
	public float m_MaxJumpingY = 5f;
	public AnimationCurve m_YAnimationCurve;
	public BelmeZa.RData m_LandingFx;
	public float m_LandingFxDuration = 3f;
	public RData m_SmokeRingFx;
	public float m_SmokeRingFxDuration = 3f;
}
