/*
 * Holds inspector tuning for the Clover Of Misfortune power: a recharge modifier, a damage
 * multiplier, flat damage and damage reduction, plus sound linkages, effect references, and the
 * durations and timings of its UI and hit effects.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Clover Of Misfortune power.
/// </summary>
public class CloverOfMisfortuneData : PowerData
{
    public float m_RechargeModifier;
    public string m_SFX_Hit_Linkage;
    public float m_FxUICooldown;
    public float m_FxHitDuration;
    public RData m_FxImpact;
    public float m_FxLerpMaxDuration;
    public float m_FxLerpMinDuration;
    public float m_FxUIExplodeDuration;
    public float m_FxUIDynamicAppearDuration;
    public float m_FxUIDynamicTimeOffset;
    public RData m_FxUIDynamic;
    public RData m_FxUIExplode;
    public string m_SFX_Rise_Linkage;
    public string m_SFX_Ambient_Linkage;
    public RData m_FxRise;
    public float m_DamageMultiplier;
    public int m_FlatDamage;
    public float m_DamageReduction;
}
