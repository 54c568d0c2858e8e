/*
 * Holds the tuning for Super Hero Bodyslam: FX references, damage, knock-up time and height, stun
 * duration, weapon FX color and the speed used by SuperHeroBodyslamBam.
 */
using UnityEngine;

using BelmeZa;

public class SuperHeroBodyslamData : PowerData {
	public RData m_AuraFX;

	public RData m_BamFX;
	public RData m_PowFX;
	public RData m_SlamFX;
	public RData m_ImpactFX;

	public int m_FlatDamage = 50;

	public float m_DamageMultiplier = 0.25f;

	public float m_KnockUpDuration = 1f;
	public float m_KnockUpY = 10f;

	public float m_StunDuration = 1f;

	public Color m_WeaponFXColor = Color.yellow;

	public float m_FXSpeed = 4f;
}
