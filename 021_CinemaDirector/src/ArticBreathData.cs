/*
 * Tuning for ArticBreathPower. The freeze duration sets both the slow and the damage-over-time
 * duration, and the hit frequency also sets the rescan interval at half its value.
 */
using UnityEngine;
using System;
using BelmeZa;

public class ArticBreathData : PowerData
{
    [Header("Slow Values")]
    public float m_FreezeDuration;
    public float m_SlowPercent;

    [Header("Damage Values")]
    public int m_FlatDamage;
    public float m_APercentDamage;
    public float m_BeamHitFrequency;
   
    [Header("Beam Dimensions *effect only")]
    [Tooltip("X -> Beam Width\nY -> Beam Length (Range)\n")]
	public Vector2 m_BeamDimensions;
    public RData m_BeamFX;
    public RData m_ImpactFX;
    public RData m_AuraFX;
}
