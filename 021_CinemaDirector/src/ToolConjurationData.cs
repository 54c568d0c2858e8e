/*
 * Tunable settings for the tool conjuration: healer and heal effects, sounds, heal tick and
 * percent, and healer placement.
 */
using UnityEngine;
using BelmeZa;

public class ToolConjurationData : ConjurationPhaseData
{
	[Header("VFX")]
	public RData m_Healer;

	public RData m_HealFx;

	[Header("SFX")]
	public string m_AppearSfx = "ToolConjurationAppear";

	public string m_HealSfx = "ToolConjurationHeal";

	[Header("Heal Effect")]
	public float m_HealTick = 1f;

	public float m_HealPercent = 0.3f;

	public float m_HealerDistance = 3f;

	/// <summary>
	/// Degrees added per placement try.
	/// </summary>
	public float m_HealerAngleIncrementation = 10f;
}
