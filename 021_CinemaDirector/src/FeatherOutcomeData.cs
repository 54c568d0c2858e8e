/*
 * Tuning for FeatherOutcome: three effects, wing and in-out durations, values for the speed
 * effect, the appear sound and the Animator trigger names.
 */
using BelmeZa;

public class FeatherOutcomeData : OutcomePhaseData
{
	public RData m_FeatherOutcomeTrailFX;

	public RData m_FeatherOutcomeWingsFX;

	public RData m_FeatherOutcomeWingsInOutFX;

	public float m_FeatheredWingsDuration = 20f;

	public float m_FeatheredWindsFadeoutDuration = 1f;

	public float m_WingsInOutDuration = 2f;

	public float m_WingsInOutFadeoutDuration = 1f;

	public float m_DashCooldown = 1f;

	public float m_MovementSpeedModifier = 2f;

	public string m_Wings_Appear_SFX = "Wings_Appear_SFX";

	public string m_Trigger_Dash = "Dash";

	public string m_Trigger_Out = "Out";
}
