/*
 * Aura, rise-up and griffon FX, plus the defense and speed buff amounts.
 */
using UnityEngine;
using BelmeZa;

public class GriffonOfGraciousnessData : PowerData
{
    public RData m_AuraFX;
    public RData m_RiseUpCastingFX;
    public RData m_GriffonFX;

    public float m_DefenseBonus = -0.15f;
    public float m_SpeedBonus = 0.25f;
}
