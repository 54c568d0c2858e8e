/*
 * Tuning values for the gong power: effect references, sound names, shockwave timing, damage,
 * radii, stun length and camera-shake settings, all read by LongGongPower.
 */
using BelmeZa;
using UnityEngine;

public class LongGongData : PowerData
{
	public RData m_LongGongFX;
	public RData m_ShockWaveFX;
	public RData m_FinalShockWaveFX;
	public string m_AppearSFX = "LongGong_Appear";
	public string m_SendNoiseSFX = "LongGong_SendNoise";
	public string m_FinalShockWaveSFX = "LongGong_FinalShockWave";
	/// <summary>
	/// Seconds between shockwaves; it also divides the power duration to give the number of waves.
	/// </summary>
	public float m_FreqenceNoise = 3f;
	public int m_FlatBaseDamage = 50;
	public float m_APDamage = 5f;
	public float m_Radius = 5f;
	public float m_StunRadius = 3f;
	public float m_GongShockWaveRadius = 5f;
	public float m_StunDuration = 2.0f;
	public float m_CameraShakeStrenght = 3f;
	public float m_BigShakeMultiplier = 1.5f;
	public float m_ShakeDuration = 1f;
}
