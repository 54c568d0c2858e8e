/*
 * Tuning for the magma burst power: FX references, flat damage and attack percents for the
 * explosion and the burn, pulse count, cooldown, circle radius, explosion diameter and burn tick
 * frequency.
 */
using UnityEngine;
#pragma warning disable 0414
public class MagmaBurstData : PowerData
{
    public BelmeZa.RData m_ExplosionFX;
    public BelmeZa.RData m_GroundPulseFX;
    public BelmeZa.RData m_ActivationFX;
    public int m_FlatDamageExplosion = 100;
    public int m_FlatDamageBurn = 25;
    public int m_NbOfPulses = 5;
    public float m_ExplosionAttackPercent = 5f;
    public float m_BurnAttackPercent = 1f;
    public float m_ExplosionCooldown = 3f;
    public float m_CircleRadius = 8f;
    public float m_ExplosionDiameter = 2f;
    public float m_TickFrequency = 1f;
}
#pragma warning restore 0414
