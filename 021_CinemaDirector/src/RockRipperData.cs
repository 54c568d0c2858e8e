/*
 * Tuning for Rock Ripper: the FX to spawn, the delays in seconds before the blades arm and fade,
 * the blade spread in degrees, and the damage per hit.
 */
using UnityEngine;
using BelmeZa;

public class RockRipperData : PowerData
{
	public RData		m_RockRipper_SpawnFX;
	public RData		m_BaldeFX;
	public float 		m_Duration				= 5f;
	public float		m_FadeOutDelay			= 3.5f;
	public float		m_ActivateDelay			= 2f;
	public float 		m_AngleBetweenBlades	= 15f;
	public int			m_FlatBaseDamage		= 100;
	public float		m_DamageAttackPercent	= 3.75f;
}
