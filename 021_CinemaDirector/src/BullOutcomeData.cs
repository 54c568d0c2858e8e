/*
 * Tuning asset for the bull outcome: glow and activation effects, shockwave strength, heal rate as
 * a fraction (0.0125 is 1.25 %) and loop sound timing.
 */
using System.Collections.Generic;
using BelmeZa;

public class BullOutcomeData : OutcomePhaseData
{
    public List<FXColor> m_FXColorList;
	public RData m_MechGlow;
	public RData[] m_WeaponGlowArray;
    public RData m_ActivateFx;
    public float m_ShockWaveEffect = 2;
	public float m_HealPercent = 1.25f / 100f;
    public float m_HealTick = 1f;
    public string m_LoopSfx = "BullOutcomeLoop";
    public float m_LoopSfxFadeOut = .5f;
}
