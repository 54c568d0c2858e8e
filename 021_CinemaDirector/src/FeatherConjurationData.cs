/*
 * Tuning for FeatherConjuration: spin and drag crowd-control parameters, the vortex effect, its
 * radius and timings, the sleep length and sound names.
 */
using BelmeZa;

public class FeatherConjurationData : ConjurationPhaseData
{
	public TwisterSpinBehavior.Params m_VortexParameters;

	public DraggedBehavior.Params m_DragParameters;

	public RData m_FeatherConjurationFX;

	public float m_VortexRadius = 3f;

	public float m_VortexFadeoutDuration = 1f;

	public float m_VortexDuration = 3f;

	public float m_SleepDuration = 10f;

	public string m_VortexAppear_SFX = "VortexAppear_SFX";

	public string m_VortexLoop_SFX = "VortexLoop_SFX";

	public string m_EnemyFall_SFX = "EnemyFall_SFX";
}
