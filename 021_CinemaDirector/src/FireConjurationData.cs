/*
 * Tuning for FireConjuration: magnet pull strength, the two shield effects and the appear sound.
 */
using BelmeZa;

public class FireConjurationData : ConjurationPhaseData
{
	public float m_MagnetForce;

	public RData m_ShieldActivate;

	public RData m_ShieldLoop;

	public string m_EnergyAppearSfx = "FireConjurationEnergyAppear_SFX";
}
