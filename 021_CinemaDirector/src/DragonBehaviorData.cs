/*
 * Inspector-tunable settings read by DragonBehavior: breath and impact effects, sound names, the
 * damage-over-time flat damage, percent and tick interval, collision scale timing, and fade and
 * dissolve durations.
 */
using System;
using BelmeZa;
using UnityEngine;

public class DragonBehaviorData : BehaviorPhaseData
{
	public RData m_BreathFx;
	public RData m_ImpactFx;
	public String m_AppearSfx = "DragonBehaviorAppear";
	public String m_BreathSfx = "DragonBehaviorBreath";
	public String m_BreathHitSfx = "DragonBehaviorBreathHit";
	public float m_BreathSfxFadeOut = 1f;
	public Int32 m_DOTFlatDamage = 500;
	public float m_DOTDamagePercent = 1.2f;
	public float m_DOTTick = 1f;
	/// <summary>
	/// Hidden in the Inspector. DragonBehavior passes both scales to CollisionScaler.Init.
	/// </summary>
	[HideInInspector]
	public Vector3 m_StartingScale = new Vector3(0.2f, 1f, 1f);
	[HideInInspector]
	public Vector3 m_MaxScale = new Vector3(1, 1f, 1);
	public float m_ScalerWaitDuration = 0.5f;
	public float m_ScalerDuration = 1f;
	public float m_ScalerResetOffset = 1f;
	public float m_BreathFxFadeDuration = 2f;
	public float m_BreathFxDissolveDuration = 0.5f;
	public float m_ImpactFxDuration = 2f;

	public DragonBehaviorData() : base() { }
}
