/*
 * Settings for an armor-upgrade aura power: a defense bonus, the aura and damage-over-time FX with
 * colors, the delay between aura damage ticks, the aura radius, the flat base damage and an
 * attack-power modifier.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class MagicAntiEvilUltraArmorUpgradeData : PowerData
{
    public float m_DefenseBonus = -0.2f;
    public RData m_AuraFX;
    public RData m_DotFX;
    public List<FXColor> m_DotColor;
    public float m_AuraDamageDelay = 1.0f;
    public float m_AuraRadius = 3.0f;
    public int m_FlatBaseDamage = 50;
    public float m_AuraAPModifier = 1f;
}
