/*
 * Inspector-set tuning and FX references for the tech critter boss, read through m_Data. Each wait
 * time is the countdown before the attack it names, and it is set when the attack before it in the
 * cycle begins.
 */
using BelmeZa;
using System;

public class TechCritterData : EnemyData
{
	[Serializable]
	public struct AttackPhases
	{
		public TechCritter.TECH_CRITTER_STATE[] m_AttackOrders;
	}

	public AttackPhases[] m_AttackPhases;

	public float m_CorruptionWaitTime;

	public float m_WebfallWaitTime;

	public float m_DashWaitTime;

	public float m_ArenaCorruptionWaitTime;

	public float m_MeleeRange;

	public RData m_FXReceiveHit;

	/// <summary>
	/// Used as the delay before the first spider, between spiders, and before DashOut after the
	/// last one.
	/// </summary>
	public float m_DelayBetweenSpidersLaunched;

	public RData m_FXSpiderProjectile;

	public RData m_FXDash;

	public RData m_FXConfuseOverHead;

	/// <summary>
	/// Its duration also goes to the spider projectile and sets the confuse FX lifetime.
	/// </summary>
	public FearEffectData m_FearEffectData;

	public RData m_FXSpiderExplosion;

	public float m_CorruptionRayDuration;

	public float m_CorruptionRayRange;

	public float m_CorruptionRayHitFrequency;

	public float m_CorruptionExplosionKnockback;

	public float m_CorruptionExplosionRadius;

	public RData m_FXRayOfCorruption;

	public RData m_FXRayExplosion;

	public float m_WebRadius;

	public float m_WebStunDuration;

	public float m_WebfallWallDuration;

	public RData m_FXWebfallProjectile;

	public RData m_FXWebfallWall;

	public RData m_FXFloorWeb;

	public float m_AuraDamageBuffDuration;

	public float m_AuraDamageBuffMultiplier;

	public RData m_FXAuraInfection;

	public RData m_FXAuraInfection_Buff;
}
