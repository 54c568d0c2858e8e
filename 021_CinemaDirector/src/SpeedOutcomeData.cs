using UnityEngine;

public class SpeedOutcomeData : OutcomePhaseData
{
    // Speed fx
    public BelmeZa.RData m_SpeedFx;

    // Loop Sfx
    public string m_LoopSfx = "SpeedOutcomeLoop";
    public float m_LoopSfxFadeOut = 0.5f;

    // Speed effect
    public float m_SpeedEffectRatio = 0.5f;

    // Heal effect
    public float m_HealEffectRatio = 0.01f; // Ratio of the caster's max life / tick (e.g. 0.01f = 1%)
    public float m_HealEffectTick = 1.0f;
}
