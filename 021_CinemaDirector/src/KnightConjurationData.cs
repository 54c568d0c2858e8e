/*
 * Holds the tuning for the knight conjuration: activation, casting and slow FX, sound names with
 * loop fade times, and the slow amount and duration.
 */
using BelmeZa;

public class KnightConjurationData : ConjurationPhaseData
{
    public RData m_ActivateFx;
    public RData m_CastingFx;
    public RData m_SlowFx;
    public string m_IconAppearSfx = "IconAppear_SFX";
    public string m_MagicLoopSfx = "MagicLoop_SFX";
    public float m_MagicLoopFadeIn = 0.5f;
    public float m_MagicLoopFadeOut = 0.5f;
    public float m_SlowDown = -0.5f;
    public float m_SlowDownDuration = 10.0f;
}
