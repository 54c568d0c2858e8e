/*
 * Holds inspector-set values for a healing conjuration: a sound name, durations, fade-out times
 * and effect references for its visuals.
 */
using UnityEngine;

public class HealingConjurationData : ConjurationPhaseData
{
    public string m_Conjuration_SFX = "HealingConjuration_SFX";
    public float m_ConjurationDuration;
    public float m_ConjurationFadeoutDuration;
    public BelmeZa.RData m_ConjurationFX;
    public float m_CaduceusDuration;
    public float m_CaduceusFadeoutDuration;
    public BelmeZa.RData m_CaduceusFX;
    public float m_SleepDuration;
}
