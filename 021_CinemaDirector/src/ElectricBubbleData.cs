/*
 * Inspector values for the electric bubble power: damage, stun and rise behaviour, the pop delay,
 * the camera shake, colours and effect assets.
 */
using UnityEngine;
using BelmeZa;

public class ElectricBubbleData : PowerData
{
	[Header("Damage Settings")]
	public int m_FlatDamage;
	public float m_AttackPowerPercent;

	[Header("Behavior Settings")]
	public float m_StunDuration;
	public float m_RiseSpeed;
	public float m_MaxEnemyRiseHeight;
	public float m_BubblePopDelay;
	public CamShake m_CamShake;

	[Header("\n\n")]
	public FXColor[] m_Colours;
	public RData m_BubbleFX;
	public RData m_ShockChainFX;
	public RData m_ImpactFX;
	public RData m_CastFX;
}
