/*
 * Tunable settings for the tool outcome: projectile, impact and destroy effects, sound names, loop
 * fade time, and projectile cooldown, speed and radius.
 */
using System.Collections.Generic;
using BelmeZa;

public class ToolOutcomeData : OutcomePhaseData
{
	public RData m_ProjectileFx;

	public RData m_ImpactFx;

	public List<FXColor> m_ImpactFxColorList;

	public RData m_DestroyFx;

	public string m_LoopSfx = "ToolOutcomeLoop";

	public float m_LoopSfxFadeOut = 0.5f;

	public string m_ProjectileSfx = "ToolOutcomeProjectile";

	public string m_HitSfx = "ToolOutcomeHit";

	/// <summary>
	/// Seconds between shots.
	/// </summary>
	public float m_ProjectileFxCooldown = 1.5f;

	public float m_ProjectileFxSpeed = 20f;

	public float m_ProjectileFxRadius = 2f;

	public float m_DestroyFxDuration = 1f;
}
