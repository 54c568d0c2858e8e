/*
 * Settings for the taunt power: five effect references, taunt length, and the slow's speed
 * multiplier.
 */
using UnityEngine;
using BelmeZa;

public class MindBenderData : PowerData {

    public RData m_ConfuseFX;
    public RData m_AuraFX;
    public RData m_EnemyAuraFX;
    public RData m_CastingFX;
    public RData m_TrailFX;
    public float m_TauntDuration = 8.0f;
    public float m_SlowAmount = -0.50f;
}
