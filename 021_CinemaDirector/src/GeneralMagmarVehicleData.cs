/*
 * Serializable settings for the vehicle boss. They cover phases (health threshold, attack list,
 * dragon-mode flag), weighted attacks with priority and cooldown, and one settings block for each
 * attack component.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class GeneralMagmarVehiclePhase
{
	public float m_HealthPercPhaseEnd;
	public GeneralMagmarVehicleAttack[] m_Attack;
	public bool m_DragonMode;
}

[System.Serializable]
public class GeneralMagmarVehicleAttackData
{
	public GeneralMagmarVehicleAttack m_Attack;
	[Range(0f, 100f)]
	public float m_Priority;
	public float m_Cooldown;
}

public class GeneralMagmarVehicleData : EnemyData
{
	public GeneralMagmarVehiclePhase[] m_GenMagmarVehiclePhase;
	public List<GeneralMagmarVehicleAttackData> m_GeneralMagmarVehicleAttack;
	public DriveByData m_DriveByData;
	public PointForwardData m_PointForwardData;
	public DragonBreathData m_DragonBreathData;
	public SweepSidewaysData m_SweepSidewaysData;
	public SustainedFireData m_SustainedFireData;
	/// <summary>
	/// Limits the inspector slider to a 0 to 1 fraction.
	/// </summary>
	[Range(0f, 1f)]
	public float m_DriveByVehicleSpeedNegativePecentage;
	/// <summary>
	/// Limits the inspector slider to 0 to 100.
	/// </summary>
	[Range(0f, 100f)]
	public float m_EnragedMultiplier;
	public int m_CollisionDamage;
	public RData m_SustainedFire_Explosion;
	public RData m_HeadFire;
}
