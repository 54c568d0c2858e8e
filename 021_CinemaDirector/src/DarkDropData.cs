/*
 * Holds inspector tuning for the Dark Drop power: rise and trail effects with their durations, the
 * trail collider, hit frequency, and base plus attack-power damage.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Dark Drop power.
/// </summary>
public class DarkDropData : PowerData
{
    public float m_FXRiseDuration;
    public RData m_FX_Rise;
    public float m_TrailDurationAdded;
    public RData m_FX_TrailFadeIn;
    public float m_EffectDuration;
    public RData m_TrailCollider;
    public RData m_FX_Trail;
    public float m_HitFrequency;
    public int m_BaseDamage;
    public float m_AttackPowerPercent;
}
