/*
 * Tuning asset for the bull behaviour: effect resources, sound names, projectile timing and spawn
 * band, the no-enemy volley size, AOE range and impact colours.
 */
using System.Collections.Generic;

public class BullBehaviorData : BehaviorPhaseData
{
	public BelmeZa.RData m_ProjectileFx;
    public BelmeZa.RData m_AOEFx;
	public BelmeZa.RData m_ImpactFx;

	public string m_HitSfx = "BullBehaviorHit";
    public string m_LoopSfx = "BullBehaviorLoop";
    public float m_LoopSfxFadeOut = 1f;

	public float m_ProjectileFxDuration = .5f;
	public float m_ProjectileFxOffset = .25f;
	/// <summary>
	/// The spawn Y ratio is drawn between this value and 1 minus it.
	/// </summary>
	public float m_ProjectileMinYRatio = .3f;

    public int m_ProjectileCountNoEnemy = 10;

    public float m_AOERange = 10f;
    public float m_AOEFxFade = 2f;

    public float m_ImpactFxDuration = 2f;

    public List<FXColor> m_ImpactColor;
}
