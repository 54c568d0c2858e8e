/*
 * Tuning values read by CoolMovesPower: nova and explosion damage, attack percentages, explosion
 * radius, freeze length and weapon glow color.
 */
using BelmeZa;
using UnityEngine;

public class CoolMovesData : PowerData
{
	public RData m_FrostNovaFX;

	public RData m_ExplosionFX;

	public int m_NovaFlatBaseDmg = 50;

	public int m_ExplosionFolatBaseDmg = 25;

	public float m_NovaAttackPrecent = 2.5f;

	public float m_ExplosionAttackPercent = 1.5f;

	public float m_ExplosionRadius = 5f;

	public float m_FreezeDuration = 6f;

	public Color m_WeaponFXColor = Color.white;
}
