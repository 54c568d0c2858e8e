/*
 * Holds the Inspector-tuned settings for the blazing burn power. These cover its effect references
 * and a boss damage ratio. The rest are values for the blaze, the fireballs and the burn, with
 * defaults set in the field initializers.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class BlazingBurnData : PowerData
{
	public RData m_AuraFX;
	public RData m_BlazeFX;
	public RData m_FireBallFX;
	public RData m_ExplosionFX;

	[Header("Boss Damage Ratio")]
	public float m_BossDmgRatio = 0.5f;

	[Header("Blaze Related")]
	public int m_BlazeFlatDmg = 25;
	/// <summary>
	/// The initializers give new instances their values; values saved on an asset replace them.
	/// </summary>
	public float m_BlazeAttackPower = 1;
	public float m_TickFrequency = 1.0f;
	public float m_BlazeEffectRange = 3.0f;
	public float m_BlazeSpawnDelay = 1.0f;

	[Header("FireBall Related")]
	public int m_FireballBaseDmg = 50;
	public float m_FireballAttackPower = 3;
	public float m_FireballSpawnHeight = 2.0f;
	public float m_FireballMaxHeight = 2.0f;
	public float m_FireballRandomSpawnRadius = 10.0f;
	public float m_FireballSpawnRate = 1f;
	public float m_FireballReboundHeight = 3.0f;
	public float m_FireballReboundStrenght = 5f;
	public float m_FireballExplosionRange = 2f;
	public int m_NbOfBounds = 4;

	[Header("Burn Related")]
	public float m_BurnDuration = 3f;
	public int m_BurnFlatDmg = 10;
	public float m_BurnAttackPower = 1;
	public float m_BurnTickFrequency = 1.0f;

	/// <summary>
	/// Both lists start empty rather than null.
	/// </summary>
	public List<FXColor> m_AuraColors = new List<FXColor>();
	public List<FXColor> m_ExplosionColors = new List<FXColor>();
}
