/*
 * Holds the inspector-serialized tuning that StoneSorcerer reads through m_Data, grouped into one
 * struct per attack. These cover dust storm timing, pull and range; stone-flight counts, spacing
 * and impact; and teleport statue, hidden and reappear timings with explosion reach.
 */
using UnityEngine;
using BelmeZa;

public class StoneSorcererData : EnemyData
{
	// DUST STORM
	[System.Serializable]
	public struct DustStorm
	{
		public float m_Duration;
		public float m_HitFrequency;
		public float m_PushStrength;
		public float m_Range;
		public float m_Mass;

		public RData m_AttackFX;
	}

	// STONE FLIGHT
	[System.Serializable]
	public struct StoneFlight
	{
		/// <summary>
		/// Stones dropped per flight. The flight ends when the dropped count reaches this value, so
		/// a value below 1 still drops one.
		/// </summary>
		public int m_StoneCount;
		public float m_StoneInterval;
		public float m_StoneSpawnRange;
		public float m_StoneHitRadius;
		public float m_FallImpactRange;
		public float m_KnockBackStr;
		public float m_FlyUpAnticipation;

		public RData m_FXChargeUp;
		public RData m_FXTakeOff;
		public RData m_FXImpact;
		public RData m_FXStoneProjectile;
		public RData m_FXStoneExplosion;
	}

	// TELEPORT
	[System.Serializable]
	public struct Teleport
	{
		/// <summary>
		/// Seconds the dissolve takes to sweep its full span in the statue state.
		/// </summary>
		public float m_StatueDuration;
		public float m_StatueMass;
		public float m_HiddenDuration;
		public float m_ReappearDuration;
		public float m_StatueDmgReduction;
		public float m_ExplosionRange;
		public float m_ExplosionKnockBackStr;

		public int m_StoneNumber;
		public RData m_FXTeleportExplode;
		public RData m_FXTeleportReappear;
	}

	[HeaderAttribute("StoneSorcerer")]
	public DustStorm m_DustStorm;
	public StoneFlight m_StoneFlight;
	public Teleport m_Teleport;

    public StoneSorcererData() : base()
	{
	}
}
