/*
 * Settings for Rock Throw: the boulder, explosion and impact FX, the drop height, the hit
 * diameter, the damage, the stun length and the sound names.
 */
using UnityEngine;
using BelmeZa;

public class RockThrowData : PowerData
{
	public RData 		m_Boulder;
	public RData 		m_BoulderExplode;
	public RData 		m_Impact;
	public float 		m_FallingHeight			= 5f;
	public float 		m_Diameter				= 4f;
	public int			m_FlatBaseDamage		= 100;
	public float		m_AttackPercent			= 7.5f;
	public float 		m_StunDuration			= 4f;
	public string		m_FallingSFX			= "Falling_SFX";
	public string 		m_ExplosionSFX			= "Explosion_SFX";
}
