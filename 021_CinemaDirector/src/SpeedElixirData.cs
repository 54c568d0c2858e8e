/*
 * Serialized tuning for the speed elixir power: effect and collider references, burn damage,
 * duration and tick rate, speed multiplier input and knockback forces.
 */
using UnityEngine;
using BelmeZa;

public class SpeedElixirData : PowerData
{
    public RData m_FireAuraFX;
    public RData m_BurnFX;
    public RData m_TrailFX;
    public RData m_ImpactFX;
    public RData m_ColliderRef;

    public int m_FlatDotDmg = 25;
    public float m_DOTAttackPower = 1.5f;
    public float m_DOTDuration = 3f;
    public float m_TickFrequency = 1.0f;
    public float m_SpeedModifier = 0.3f;
    public float m_KnockBackForce = 10;
    public float m_KnockBackYForce = 1;
}
