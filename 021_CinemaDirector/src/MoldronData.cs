/*
 * Configuration for the Moldron enemy, extending EnemyData with phase thresholds, a rock limit,
 * basic attack values and effect references. Each ability's cooldown, timings and effects are
 * grouped in their own serializable class, so every ability can be edited as one unit in the
 * inspector.
 */
using UnityEngine;
using BelmeZa;

public class MoldronData : EnemyData 
{
	/// <summary>
	/// One HP percentage per phase. Nothing here checks the array's length or order.
	/// </summary>
	public float[] m_MinimumPhaseHpPercentage;
	/// <summary>
	/// An upper bound on rocks, as a plain count.
	/// </summary>
	public int m_MaximumRockCount;
	public float m_BasicDamageRadius;
	public float m_BasicDamageKnockback;
	public MoldronDepthChargeData m_ChargeData;
	public MoldronStoneBurstData m_StoneBurstData;
	public MoldronRockThrowData m_RockThrowData;
	public SeismicSlamData m_SeismicSlamData;
	public MoltenDetonationData m_MoltenDetonationData;
	
	public RData m_TargetRData;
	public RData m_AttackRData;
	public RData m_RockShatter;
	public RData m_CrackRData;
	public RData m_ShieldAbsorption;
	public RData m_PhaseChange2FX;
	public RData m_PhaseChange3FX;
}

[System.Serializable]
public class MoldronDepthChargeData
{
	public float m_Cooldown;
	public float m_AimingTargetSpeed;
	public float m_AimingDuration;
	public float m_TrailHitFrequency;
	public float m_UppercutRange;
	public float m_UppercutKnockback;
	public float m_TiredDuration;
	public float m_StunnedDuration;
	
	public RData m_DeptTrailRData;
	public RData m_DeptHoleRData;
}

[System.Serializable]
public class MoldronStoneBurstData
{	
	public float m_Cooldown;
	public float m_StoneAppearRadius;
	
	public RData m_SpikesRData;
}

[System.Serializable]
public class MoldronRockThrowData
{
	public float m_Cooldown;
	
	public RData m_ImpactRData;
	public RData m_BoulderRData;
}

[System.Serializable]
public class SeismicSlamData
{
	public float m_Cooldown;
	public float m_DamageDelay;
	public float m_DamageDuration;
	public float m_VehicleAngularSpeed;
	public RData m_ImpactRData;
}

[System.Serializable]
public class MoltenDetonationData
{
	public float m_Cooldown;
	public float m_ExpolosionDelay;
	public float m_RockExplosionRadius;
	public RData m_MoldronAura;
}
