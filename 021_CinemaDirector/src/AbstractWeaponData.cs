/*
 * Tuning for weapon powers: the FX to spawn, damage values, the cooldown and search range between
 * attacks, and the lunge duration.
 */
using UnityEngine;
using BelmeZa;


public abstract class AbstractWeaponData : PowerData
{
	// Weapon data
	public RData m_WeaponFX;
	public int m_WeaponBaseDamage;
	public float m_WeaponDamageRatio;
	public float m_AttackCooldown = 2f;
	public float m_AttackRange = 10f;
	[Tooltip("The duration should be the same as the animation time otherwise you need to change the animation speed dynamically to fit the attack duration.")]
	public float m_AttackDuration = 1f;
}
