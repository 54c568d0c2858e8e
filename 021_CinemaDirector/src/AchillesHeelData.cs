/*
 * Inspector data for a power: a foot FX, camera shake settings, sound names for appearing, hitting
 * and disappearing, flat damage and stun, and spawn, radius and timing values.
 */
using UnityEngine;
using BelmeZa;


public class AchillesHeelData : PowerData
{
	// Visual FX

	public RData m_LegoFoot;
	public float m_CameraShakeDuration;
	public float m_CameraShakeIntensity;
	public float m_CameraShakeDamping;

	public string m_AppearSFX;
	public string m_HitSFX;
	public string m_DisapperaSFX;


	public int m_FlatBaseDamage = 100;
	public float m_AP = 5f;
	public float m_StunDuration = 4f;

	// Customizable data
	public float m_SpawnDistance = 4f;
	public float m_Radius = 3f;
	public float m_FallingDuration = 3f;
	public float m_HitDuration = 1f;
	public float m_EndPowerDelay = 1f;
}
