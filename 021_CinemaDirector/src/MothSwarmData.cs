/*
 * Tuning for Moth Swarm: vulnerability strength, flat damage, FX, the activation sound and its
 * fade buffer.
 */
using BelmeZa;

public class MothSwarmData : PowerData
{
	public RData m_VulnerabilityFX;
	public RData m_MothFX;
	public RData m_ActivationFX;
	public float m_VulnerabilityPercent = 0.4f;
	public string m_ActivationSound = "Power_MothSwarm";
	public float m_LoopingSfxTimeBuffer = 1f;
	public int m_FlatBaseDamage = 50;
}
