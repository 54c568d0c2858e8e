using UnityEngine;
using BelmeZa;

/// <summary>
/// Tunable values for TimeOutcome. Durations are in seconds.
/// </summary>
public class TimeOutcomeData : OutcomePhaseData
{
	public RData m_TrailFX;

	/// <summary>
	/// This is the fraction charged per second before it is multiplied by the manager's recharge
	/// rate sum.
	/// </summary>
	[Range(0f, 1f)]
	public float m_RechargePowerPerSec = 0.25f;

	public float m_RechargePowerDuration = 20f;

	public float m_TrailFadeoutDuration = 1f;

	public float m_SpeedEffectRatio = 0.5f;

	public string m_OutcomeLoop_SFX = "TimeOutcomeLoop_SFX";
}
