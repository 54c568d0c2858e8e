using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tuning for the flash grenade and the repeated teleport strikes that follow it.
/// </summary>
public class TripleBackstabData : PowerData
{
	/// <summary>
	/// Damage multiplier given to the caster during the strikes, not a percent.
	/// </summary>
	public float m_BonusAP = 7.0F;
	public int m_FlatBonusDmg = 100;

	public float m_ImpulseHeight = 5.0F;
	public float m_ImpulseStrenght = 10.0F;
	public float m_TimeBeforeBackstab = 1.0F;
	public float m_DelayBetweenStab = 1.0F;
	public float m_DelayBeforeTP = 0.25F;

	/// <summary>
	/// How many teleport strikes DoBackStabs performs.
	/// </summary>
	public int m_NbOfStab = 3;

	public BelmeZa.RData m_SmokeFX;
	public BelmeZa.RData m_FlashBangFX;
	public BelmeZa.RData m_GrenadeFX;
	public BelmeZa.RData m_CastingFX;
	public List<FXColor> m_AuraColors = new System.Collections.Generic.List<FXColor>();
}
