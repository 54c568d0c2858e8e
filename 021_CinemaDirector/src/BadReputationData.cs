/*
 * Tuning values only: movement, a periodic damage tick and an explosion, with their flat damage,
 * attack-power ratios and radius, plus effect and sound names.
 */
using UnityEngine;
using BelmeZa;

public class BadReputationData : PowerData 
{
	public float m_MoveSpeed = 1.0f;
	public float m_ThumbDownOffset = 3.0f;
	public int m_BaseDotDamage = 25;
	public int m_BaseExplosionDamage = 100;
	public float m_DotAP = 1f;
	public float m_ExplosionAP = 5f;
	public float m_DamageFrequence = 1.0f;
	public float m_ExplodeRadius = 4.5f;
	
	public RData m_SparkeDamageFX;
	public RData m_FloorImpactFX;
	public RData m_ExplosionFX;
	public RData m_ThumbFX;
	
	public string m_AppearSFX = "BadReputation_Appear";
	public string m_AttackSFX = "BAdReputation_Attack";
	public string m_ExplosionSFX = "BadReputation_Explosion";
}
