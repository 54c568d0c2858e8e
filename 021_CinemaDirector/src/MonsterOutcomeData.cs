/*
 * Settings that MonsterOutcome reads: wings and trail effects, a damage multiplier ratio scaled by
 * power color, and the loop sound with its fade-out.
 */
using UnityEngine;
using BelmeZa;

public class MonsterOutcomeData : OutcomePhaseData
{
	[Header("Vfx")]
	public RData m_WingsFx;
	public RData m_TrailFx;

	[Header("Effect")]
	public float m_AttackEffectRatio = 0.3f;

    [Header("Sfx")]
    public string m_LoopSfx = "MonsterOutcomeLoop";
    public float m_LoopSfxFadeOut = 0.5f;
}
