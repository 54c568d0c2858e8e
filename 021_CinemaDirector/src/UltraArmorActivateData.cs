/*
 * Tuning values for UltraArmorActivatePower: chain length, FX assets and timings, hit and bounce
 * damage, the caster's damage reduction and sound linkages.
 */
using BelmeZa;
using UnityEngine;

public class UltraArmorActivateData : PowerData
{
	/// <summary>
	/// The first strike counts toward this, so 5 allows the first hit plus up to 4 bounces.
	/// </summary>
	public int m_MaxChainCount = 5;
	public RData m_ActivateFX;
	public RData m_HitFX;
	public RData m_GateFX;

	public float m_Cooldown = 2.0f;
	public float m_AttackFXDelay = 0.25f;
	public float m_KillListDelay = 1.5f;
	public float m_HitFXDuration = 1.2f;
	public float m_HitFXFadeAt = 1.0f;
	public float m_GateFXDuration = 1.2f;
	public float m_GateFXFadeAt = 1.0f;
	public int m_HitFlatDamage = 100;
	public float m_HitterRatioDamage = 1.75f;
	public int m_BounceFlatDamage = 50;
	public float m_BounceRatioDamage = 1.25f;
	/// <summary>
	/// Passed through GetNegatifEffect before it becomes the caster's DamageReduction.
	/// </summary>
	public float m_DamageReductionRatio = -0.15f;
	public string m_LightingActivateLoopSFXLinkage = "UltraArmorActivate_Activate_SFX";
	public string m_LightingHitEnemySFXLinkage = "UltraArmorActivate_HitEnemy_SFX";
}
