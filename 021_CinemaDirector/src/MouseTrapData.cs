/*
 * Holds the tunable settings of the mouse trap power: FX references, damage and heal values,
 * cheese and trap counts, their ring distances and drop height, the trap hit radius and its fade
 * delay.
 */
using BelmeZa;
using UnityEngine;

public class MouseTrapData : PowerData
{
    public RData m_CheeseFX;
    public RData m_TrapFX;
    public RData m_ImpactFX;
    public RData m_TrailFX;

    public int m_FlatBaseDamage = 100;
    public float m_TrapDamage = 2.25f;
    public float m_HealPer = 0.0f;
    public int m_CheeseNumber = 5;
    public int m_TrapNumber = 5;
    public float m_FallHeight = 5.0f;
    public float m_OutsideDistance = 10.0f;
    public float m_InsideDistance = 5.0f;
    public float m_Radius = 2.0f;
    public float m_DelayToFadeTrap = 0.5f;
}
