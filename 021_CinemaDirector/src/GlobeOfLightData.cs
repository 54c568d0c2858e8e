/*
 * Holds the tuning for the globe-of-light power: FX references, burn damage, heal rate, their
 * frequencies, and the names of the loop, heal and enemy-beam sounds.
 */
using BelmeZa;

public class GlobeOfLightData : PowerData
{
	public RData m_ActivateFX;
	public RData m_BeamThinFX;
	public RData m_BeamWideFX;
	public BelmeZa.RData m_HealFX;
	
	public int m_BaseDamage = 25;
	public float m_AttackPercentDamage = 0.5f;
	public float m_HealPercentage = 0.02f;
	public float m_AttackFrequence = 1f;
	public float m_HealFrequence = 1f;

	
	public string m_LoopSFX = "Power_GlobeOfLight_Loop";
	public string m_HealSFX = "Heal_SFX";
	public string m_EnemyBeamSFX = "Incinerate_SFX";
}
