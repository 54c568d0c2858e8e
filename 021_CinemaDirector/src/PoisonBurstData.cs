/*
 * Tuning for a poison burst power: explosion damage and attack percents, poison duration and radii
 * (zero by default), pulse count, delay before the splash, and four effect references.
 */
using BelmeZa;

public class PoisonBurstData : PowerData
{
	public int m_ExplosionFlatBaseDamage = 10;
	public float m_ExplosionAttackPowerPercent = 500f;
	public float m_SpeedModifierAttackPowerPercent = 20f;
	public float m_AttackModifierAttackPowerPercent = 20f;
	public float m_PoisonDuration = 0;
	public float m_PulseRadius = 0;
	public float m_ExplosionRadius = 0;

	public int m_NbPulses = 5;
	
	public float m_TimeBeforeSplash = 0.5f;
	
	public RData m_FXSplash;
	public RData m_FXActivate;
	public RData m_FXPulse;
	public RData m_FXPoison;
}
