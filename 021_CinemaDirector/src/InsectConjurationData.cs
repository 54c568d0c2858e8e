/*
 * Insect conjuration settings: appear sound, spiral effect timing, paralyse radius and duration,
 * and the tint for the paralyse effect.
 */
using UnityEngine;

public class InsectConjurationData : ConjurationPhaseData
{
    public string m_InsectConjurationAppear_SFX = "InsectConjurationAppear_SFX";
    public BelmeZa.RData m_ConjurationFX;
    public float m_AntsSpiralDuration = 3.0f;
    public float m_AntsSpiralFadeoutDuration = 1.0f;
    public float m_ParalyseRadius = 10.0f;
    public float m_ParalyseEffectDuration = 10.0f;
    public Color m_ParalyseEffectColor = Color.blue;
}
