/*
 * Settings for the bot power. m_MinNumberOfJumps is the exact number of jumps the bot makes, and
 * together with m_JumpInterval it sets the power's duration.
 */
using BelmeZa;
using UnityEngine;

public class LoadMasterData : PowerData
{
	[Header("Damage Settings")]
	public int m_FlatDamage;

	public float m_APPercent;

	[Header("Squirebot Settings")]
	public int m_MinNumberOfJumps;

	public float m_BotJumpAngle;

	public float m_JumpInterval;

	public float m_ImpactRange;

	public float m_MinJumpRandomDistance;

	public float m_MaxJumpRandomDistance;

	/// <summary>
	/// Wait before each launch, after any cooldown.
	/// </summary>
	public float m_StartJumpAnim;

	[Header("Other Settings")]
	public float m_GravityStrength;

	public float m_SquishDuration;

	public float m_StunDuration;

	public CamShake m_ImpactCamShake;

	[Header("\n\n")]
	public RData m_ImpactFX;

	public RData m_SquireBotFX;

	public RData m_TrailFX;

	public RData m_AuraFX;
}
