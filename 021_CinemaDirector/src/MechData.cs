using UnityEngine;
using BelmeZa;

/// <summary>
/// Mech tuning values layered on the knight data.
/// </summary>
public class MechData : KnightData
{
	public EPowerColor m_ShockwaveColor;	
	public EquipmentTextureInfo[] m_ArmTextures;	
	//MechFX
	[Header("MECH FX")]
	public RData m_ShockwaveChargeFX;
	public RData m_ShockwaveChargeFullFX;
	public RData m_ShockwaveActivateFX;
	public RData m_DashActivateFX;
	public RData m_DashTrailFX;
	public RData m_DashLandFX;
	public RData m_ExplosionFX;
	public RData m_RepairFX;	
	
	//Resurection
	[Header("MECH RESURECT")]
	public float[] m_ResurectionTime;	
	
	[Header("MECH ONLY")]
	public float m_ShockWaveRange = 10; //Maximum range where shockwave will affect. Enemy really far away, won't take damage from the shockwave.
	public float m_ShockWaveDamageMultiplier = 1;
	public float m_ShockwavePushForce = 8; //How much we push enemy from the shockwave
	public float m_ShockwaveStunDuration = 1; //How long is the enemy after being pushed from the shock wave.
	public float m_ShockwavePowerGain = 3; //How much Power we gain when we're affected by the shockwave. (Enemy's Power and Repair point gain)

	public float m_DashDamageMultiplier = 1;
	public float m_DashForce = 35; //Dash speed
	/// <summary>
	/// Dash stops once the straight-line distance from the start reaches this. At force 35 and
	/// distance 20 that is about 0.57 seconds.
	/// </summary>
	public float m_DashMaxDistance = 20; //To calculate how long we'll dash based on our force
	public float m_DashPushRange = 6; //When we land after dash, we'll knock back all enemies around with this distance radius.
	public float m_DashPushForce = 20; //How much we'll push the enemies around
	/// <summary>
	/// Seconds counted from when the dash starts, not from when it lands.
	/// </summary>
	public float m_DashCooldown = 2; //delay to use dash after previous action
	/// <summary>
	/// Screen-space distance on one axis, compared per axis, not as a diagonal length.
	/// </summary>
	public float m_FlickNeeded = 180; //distance needed to execute dash
	
	public float m_ComboPowerRechargeRateVsForbiddenBoss = 2.0f;
	
	public Vector3 m_MechPodiumOffset = new Vector3(0.0f, 0.0f, 0.0f);
	
}
