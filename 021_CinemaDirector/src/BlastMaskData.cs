using UnityEngine;
using BelmeZa;

/// <summary>
/// Data for the BlastMaskPower.
/// </summary>
public class BlastMaskData : PowerData
{
	/// <summary>
	/// These two values combine as flat damage plus the attack power share.
	/// </summary>
	[Header("Damage Settings")]
	///Magical damage potentially dealt on Dash power activation.
	public int m_FlatDamage;
	///Attack power ratio used.
	public float m_APPercent;

	[Header("Effect Settings")]
	///CC's duration
	public float m_StunDuration;

	/// <summary>
	/// m_DashSpeed is the velocity cap and also the acceleration per second.
	/// </summary>
	[Header("Behaviour Settings")]
	///If the dash has been checked positive. How soon will it initiate.
	public float m_DashSpeed;
	///Speed at the end of the dash where the knight decelerates.
	public float m_DecelerationSpeed;
	///The counter force put on the monster to knock it back.
	public float m_KnockbackStr;
	///Minimum required distance to check positive for a dash (effectuated or not).
	public float m_MinDashDistance;
	///Optimal distance for checking if dash is successfully activated.
	public float m_MaxDashDistance;
	///Effectual distance added to the dash.
	public float m_ExtraDashDistance;
	///The camera shake activated when the mask falls (hit).
	public CamShake m_MaskFallCamShake;
	///The camera shake activated by the monster's collision with the ground.
	public CamShake m_EnemyFallCamShake;

	[Header("Animation Timing")]
	///Animation timing for the mask falling on the ground.
	public float m_MaskFallAnimTiming;
	///Animation timing for the mask to disappear on the ground.
	public float m_DustSettleTime;

	[Header("\n\n")]
	public RData m_HitFX;
	public RData m_VortexFX;
	public RData m_TrailFX;
	public RData m_MaskFX;
	public RData m_DustFX;
	public RData m_RushFX;
	public RData m_CrackFX;
}
