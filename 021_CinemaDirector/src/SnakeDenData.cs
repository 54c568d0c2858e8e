/*
 * Tuning values for the snake den power: puddle radius, strike and poison damage, FX references
 * and a hidden ground raycast distance, read by SnakeDenPower and OuroborosPuddle.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SnakeDenData : PowerData
{
    public float m_Radius = 2.0f;

    public int m_FlatBaseDamage = 50;
    public float m_AttackPowerPercent = 1;

    public float m_PoisonFrequency = 1;
    public int m_PoisonBaseDamage = 50;
    public float m_PoisonAttackPowerPercent = 0.75f;
    public RData m_FX_Activate;
	public RData m_Generic_GroundStrike_FX;
	public List<FXColor> m_Generic_GroundStrike_Color;
    public RData m_FX_Impact;

    [HideInInspector]
    public float m_RaycastDistance = 2.0f;
}
