/*
 * Tuning for the snakeskin power: the snake's strike damage, hit range and animation speed, the
 * heal ball's speed and heal amount, and FX references with the casting colors.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class SnakeskinData : PowerData {
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_AttackPowerPercent;
    public float m_SnakeHitRange;
    public float m_SnakeAnimSpeed;
    [Header("Return Heal Settings")]
    public float m_HealMoveSpeed;
    public float m_MaxHealPercent;
    [Header("\n\n\n")]
    public RData m_SnakeFX;
    public RData m_CastingPuffFX;
    public RData m_CastingFX;
    public RData m_HealBallFX;
    public RData m_HitFX;
    public List<FXColor> m_CastingFXColors;
}
