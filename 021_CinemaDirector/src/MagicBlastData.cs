/*
 * Holds the tuning that MagicBlastPower and MagicBlastProjectile read: hit damage and attack
 * percent, projectile height, speed and blast radius, one weapon FX per knight type, FX colors and
 * sound names.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable 0414
public class MagicBlastData : PowerData
{
	public UnityEngine.Color m_TrailColor = UnityEngine.Color.red;
	public int m_FlatBaseDamage = 50;                          // flat damage of the power
	public float m_AP = 5f;
	public float m_ProjectileHeight = 15f;
	public float m_ProjectileSpeed = 10f;
	public float m_ExplodeRadius = 1.5f;
	/// <summary>
	/// Used both as the wait before a projectile spawns and as the lifetime of the impact and enemy
	/// aura FX.
	/// </summary>
	public float m_DelayBeforeFall = 5f;
	public RData m_AuraFX;
	public RData m_AaronWeapFX;
	public RData m_LanceWeapFX;
	public RData m_ClayWeapFX;
	public RData m_MacyWeapFX;
	public RData m_AxelWeapFX;
	public RData m_Generic_KnightsImpactFX; 
	public RData m_ProjectileFX;
	public RData m_genericPower_ExplosionFX;
    public RData m_EnemyAuraFX;
    public List<FXColor> m_FXColors;
	public string m_MagicLoopSFX;
	public string m_EnemyTargetedSFX;
	public string m_EnemyHitSFX;
}
#pragma warning restore 0414
