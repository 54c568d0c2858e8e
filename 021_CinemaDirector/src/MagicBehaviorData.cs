/*
 * Settings for the damage zone. There are tick damage values, and stack-count thresholds that
 * MagicBehaviorMagicPulseCircle compares with an enemy's DamageOverTimeEffect stacks. Burst values
 * apply to every enemy near a target whose stacks reach m_BurstStackLevel.
 */
using UnityEngine;

public class MagicBehaviorData : BehaviorPhaseData
{
	[Header("DoT Effect Parameters")]
	[Header("Please Use Below for Damage Control")]
	public int m_MaxStacks;
	public int m_DotFlatDamage;
	public float m_DotAttackPowerPercent;
	public float m_DotHitDelay;
	[Header("Stack Levels")]	
	public int m_FirstStackLevel;
	public int m_SecondStackLevel;
	public int m_ThirdStackLevel;
	public int m_BurstStackLevel;
	[Header("Explosion Parameters")]
	public int m_BurstFlatDamage;
	public float m_BurstAttackPowerPercent;
	public float m_BurstAOERange;
	public BelmeZa.RData m_AoeFX;
	public BelmeZa.RData m_StackFX;
	public BelmeZa.RData m_BurstFX;	
	public BelmeZa.RData m_ImpactFX;
}
