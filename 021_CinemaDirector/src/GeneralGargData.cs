/*
 * Stores serializable tuning data for a forbidden boss. It holds an array of attack phases, where
 * each phase is an ordered list of attack types paired with cooldowns. It also holds one settings
 * block per attack kind, covering timings, radii, spawn lists and effect references. It declares
 * only fields and nested types, with no methods.
 */
using BelmeZa;
using System;
using UnityEngine;

public class GeneralGargData : ForbiddenBossData
{
	public enum ATTACK_TYPE
	{
		FORBIDDEN_POWER = 10,
		/// <summary>
		/// FORBIDDEN_POWER is 10 and DIVE is explicitly 13, so STONE_DROP and GENERAL take 14 and
		/// 15 by implicit increment.
		/// </summary>
		DIVE = 13,
		STONE_DROP,
		GENERAL
	}

	[Serializable]
	public struct AttackPhases
	{
		public GeneralGargData.AttackSequence[] m_AttackOrders;
	}

	[Serializable]
	public struct AttackSequence
	{
		public GeneralGargData.ATTACK_TYPE m_AttackType;
		public float m_AttackCooldown;
	}

	[Serializable]
	public struct DiveAttack
	{
		public float m_FlyUpDuration;
		public float m_WarningDuration;
		public float m_ScreenCrossDuration;
		public float m_ReturnDuration;
		public float m_StunDuration;
		public RData m_FXDiveHit;
		public RData m_FXDiveTakeoff;
		public RData m_FXDiveTrail;
		public RData m_FXDiveWarning;
	}

	[Serializable]
	public struct StoneDropAttack
	{
		public int[] m_StoneCount;
		public float m_StoneInterval;
		public float m_StoneSpawnRange;
		public float m_StoneHitRadius;
		public float m_InitialVelocityl;
		public float m_SquishDuration;
		public RData m_FXStoneProjectile;
		public RData m_FXStoneImpact;
		public RData m_FXStoneAura;
		public RData m_FXStoneTarget;
	}

	[Serializable]
	public struct GeneralAttack
	{
		public EEnemy[] m_EnemyToSpawn;
		/// <summary>
		/// These are two independent arrays; nothing in this struct requires their lengths to match
		/// m_EnemyToSpawn.
		/// </summary>
		public int[] m_QuantityToSpawn;
		public float m_SpawnRadius;
	}

	[Serializable]
	public struct RestAttack
	{
		public float m_Duration;
		public RData m_FXRestAura;
		public RData m_FXRestHit;
	}

	[Serializable]
	public struct ManoamanoAttack
	{
		public float m_FollowRange;
		public float[] m_HopAtHp;
		public float m_AttackDelay;
		public float m_HopMoveDistance;
		public int m_HopFrameDuration;
		public RData m_FXManoamanoAura;
	}

	public float m_TopHeight;
	public float m_ForbiddenPowerMoveSpeed;
	/// <summary>
	/// The outer array holds phases, and each phase's m_AttackOrders lists attack type and cooldown
	/// pairs in order.
	/// </summary>
	public GeneralGargData.AttackPhases[] m_AttackSequence;
	public GeneralGargData.DiveAttack m_DiveData;
	public GeneralGargData.StoneDropAttack m_StoneDropData;
	public GeneralGargData.GeneralAttack m_ArmyGeneralData;
	public GeneralGargData.RestAttack m_RestData;
	public GeneralGargData.ManoamanoAttack m_ManoamanoData;
}
