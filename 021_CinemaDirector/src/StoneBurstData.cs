/*
 * Serialized settings for the stone burst power: explosion, pulse and activation effects,
 * explosion damage and cooldown, pulse count, stun duration, circle radius, explosion diameter and
 * the pop animation speed multiplier.
 */
using UnityEngine;
using BelmeZa;

public class StoneBurstData: PowerData
{
    public RData                m_ExplosionFX;
    public RData                m_GroundPulseFX;
    public RData                m_ActivationFX;
    public int                  m_FlatDamageExplosion           = 100;
    public int                  m_NbOfPulses                    = 5;
    public float                m_StunDuration                  = 4;
    public float                m_ExplosionAttackPercent        = 5;
    public float                m_ExplosionCooldown             = 3;
    public float                m_CircleRadius                  = 8;
    public float                m_ExplosionDiameter             = 2;
    public float                m_PopAnimSpeedMultiplier        = 0.3f;
}
