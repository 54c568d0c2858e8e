/*
 * Holds the light burst's tuning: FX, explosion damage and attack percent, pulse count, circle
 * radius, hit range, blind settings, timing and sound names.
 */
using UnityEngine;
using BelmeZa;

public class LightBurstData : PowerData 
{
	public RData m_ExplosionFX;
	public RData m_GroundPulseFX;
	public RData m_ActivationFX;

	public int m_FlatDamageExplosion = 75;
	public int m_NbOfPulses = 5;
	public float m_BlindDuration = 4.0f;
	public float m_BlindMissChance = 0.2f;
	public float m_ExplosionAttackPercent = 7.5f;
	public float m_ExplosionCooldown = 3.0f;
	public float m_CircleRadius = 8.0f;
	public float m_ExplosionDiameter = 2.0f;
	public string m_ActivationSound = "Power_MagmaBurst";
	public string m_ExplosionSound = "MagmaBurst_Explosion";
}
