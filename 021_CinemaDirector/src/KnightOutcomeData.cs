/*
 * Holds the tuning for the knight outcome: activation, heal, casting and glow FX, per-knight-type
 * weapon trail assets, color sets for casting and glow, the magic loop sound with fade times, and
 * the buff percentages and heal tick.
 */
using BelmeZa;

public class KnightOutcomeData : OutcomePhaseData
{
    public RData m_ActivateFx;
    /// <summary>
    /// Asset names must contain the knight type string, since the outcome matches trails by
    /// substring.
    /// </summary>
    public RData[] m_WeaponTrailArray;
    public RData m_HealFx;
    public RData m_CastingFx;
    public FXColor[] m_CastingFxColorArray;
    public RData m_GlowFx;
    public FXColor[] m_GlowFxColorArray;

    public string m_MagicLoopSfx = "KnightOutcomeMagicLoop";
    public float m_MagicLoopFadeIn = 0.2f;
    public float m_MagicLoopFadeOut = 0.2f;
    public float m_SpeedPercent = 0.1f;
    public float m_DamagePercent = 0.1f;
    public float m_DefensePercent = -0.1f;
    public float m_HealPercent = 0.1f;
    public float m_HealTick = 1.0f;
}
