/*
 * Holds the tuning for AirPortalPower: FX references, damage as a flat amount plus an attack power
 * percent, drop timing and force, camera shake, portal placement and FX colours.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class AirPortalData : PowerData
{
	public RData m_CastingFX;
	public RData m_ApparitionFX;
	public RData m_ImpactFX;
	public RData m_PortalFX;
	public RData m_SpawnFX;

	[Header("Damage Parameters")]
	public int m_FlatDamage;
	public float m_AttackPowerPercent;

	[Header("Behaviour")]
	public float m_DropAoeRange;
	public float m_ExitPortalSpeed;
	public float m_EnemyDropInterval;
	/// <summary>
	/// When true, each drop waits a random time between m_MinDropInterval and m_MaxDropInterval
	/// instead of m_EnemyDropInterval.
	/// </summary>
	public bool m_IsRandomDropInterval;
	public float m_MaxDropInterval;
	public float m_MinDropInterval;
	public CamShake m_CamShake;

	[Header("Portal Options")]
	public float m_ExitPortalAppearDelay;
	public float m_HeightToPlacePortal;
	public float m_MaxDropRadiusAroundPortal;
	public float m_StartDropEnemiesDelay;
	public List<FXColor> m_Colours = new List<FXColor>();
}
