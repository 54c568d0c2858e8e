/*
 * Holds the tuning values read by ToneOfPowerPower and ToneOfPowerProjectile: effect resources,
 * sound names, the cannon pattern (count, fire interval, seconds per turn), drop height and speed,
 * damage, radius and the projectile impulse.
 */
using UnityEngine;
using BelmeZa;

public class ToneOfPowerData : PowerData
{
    public BelmeZa.RData m_ActivateFX;
	public BelmeZa.RData m_DeintegartionFX;
    public BelmeZa.RData m_FlashFX;
	public BelmeZa.RData m_GlowFX;
	public BelmeZa.RData m_ProjectileFX;
	public BelmeZa.RData m_RingFX;
	public BelmeZa.RData m_SmokeRingFX;
	public BelmeZa.RData m_ExplosiveImpactFX;
	
	public string m_AppearSFX;
	public string m_ActivateSFX;
	public string m_FireSFX;
	public string m_HitSFX;
	
    public int m_NbOfCanons = 2;
    public float m_StartHeight = 10f;
    public float m_FallingSpeed = 3f;
    public float m_FireFequence = 0.25f;
    public float m_DurationPerTour = 5f;
	
    public int m_FlatBaseDamage = 10;
	public float m_AP = 1f;
    public float m_Radius = 2.5f;
    public float m_Force = 10f;
}
