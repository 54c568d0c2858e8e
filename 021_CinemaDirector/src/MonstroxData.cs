using UnityEngine;
using System;
using BelmeZa;

/// <summary>
/// Tuning data for the Monstrox boss. Fields are set in the inspector and read by the boss
/// controller, so renaming one drops its serialized value.
/// </summary>
public class MonstroxData : ForbiddenBossData 
{
	[Serializable]
	public struct AttackPhases
	{		
		/// <summary>
		/// One phase's attack sequence, given as boss states in the order they are meant to be
		/// used.
		/// </summary>
		public Monstrox.MONSTROX_STATE[] m_AttackOrders;
	}
	
	// Monstrox Phase1 : ElectricRainfall (ERF), HeedMyCall (HMC)
	// Monstrox Phase2 : LightningBall (LB), ElectricAura (EA)
	// Monstrox Phase3 : FogClones (FC), EngulfInhale (EI)
	// Order of attack are specified in 2D array. Use Monstrox.MONSTROX_STATE enum for clarification
	public AttackPhases[] m_AttackPhases;
	
	// LightningBall values
	public float m_LightningBallWaitTime;

	// ElectricRainfall values
	public float m_ElectricRainfallWaitTime;

	// HeedMyCall values	
	public float m_HeedMyCallWaitTime;
	
	// FogClones values
	public float m_FogClonesWaitTime;

	// Engulf values
	public float m_EngulfWaitTime;

	// RagingTornado values
	public float m_RagingTornadoWaitTime;

	// **** FX ****	
	// General
	public RData m_FXMiss;
	// LightningBall
	public RData m_FXLightningBigBall;
	/// <summary>
	/// FX resources for the LightningBall attack: the big ball, its explosion, the small orbs and
	/// the split effect.
	/// </summary>
	public RData m_FXLightningExplosion;
	public RData m_FXLightningSmallOrb;
	public RData m_FXLightningSplit;

	// ElectricRainfall
	public RData m_FXElectricRainfallAcid;
	public RData m_FXElectricRainfallLightning;
	public RData m_FXElectricRainfallLightningImpact;

	// HeedMyCall
	public RData m_FXNinjaPuff;

	// FogClones
	public RData m_FXFogClonesTornadoCast;
	public RData m_FXFogClonesTornado;
	
	// ElectricAura
	public RData m_FXElectricAura;
	
	// Engulf
	public RData m_FXEngulf;
	public RData m_FXEngulfKnight;
	public RData m_FXEngulfEat;
	public RData m_FXEngulfAterEat;

	// RagingTornado
	public RData m_FXRagningTornado;

	// BackLegLightning
	public RData m_FXLightningLine;
	public RData m_FXLightningSpawn;
	public RData m_FXDizzy;

	// **** SPECIFICS GAME VARIABLE ****
	// General
	public float m_MissChance;
	
	// LightningBall	
	public float m_BigLightningBallSpeed;
	public float m_SmallLightningBallSpeed;
	// Time after removing attack sfx that leave for boss to prepare before to fire LightningBall (0.0f-8.0f)
	[Range(0, 8.0f)]
	public float m_LightningShootGraceTime;
	public float m_LightningSplitDistance;
	public float m_LightningExplositionRadius;

	// ElectricRainfall
	public float m_ElectricRainfallSpeedAdditive;
	public float m_ElectricRainfallDuration;
	public float m_ElectricRainfallAcidRainInterval;
	public float m_ElectricRainfallLightningCooldown;
	
	// FogClones	
	public int[] m_PhaseAttackingClones;
	public float[] m_PhaseAttackCooldown;
	public int[] m_PhaseAttackNumber;
	public float[] m_TornadoSpeed;
	public float m_FogClonesTornadoKnockbackStrenght;

	// Engulf
	public float m_InhaleDuration;
	public float m_InhaleStrenght;

	// RagingTornado
	public float m_RagingTornadoDuration;
	public float m_RagingTornadoSpeed;
	public int m_RagingTornadoNumber;
}
