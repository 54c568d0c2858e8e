/*
 * Inspector tuning for the ice burst power. The fields set the burst effects, explosion damage,
 * the number of bursts placed on a circle, the circle radius and explosion size, and the sound and
 * damage delays in seconds.
 */
using UnityEngine;
using BelmeZa;

public class IceBurstData : PowerData
{
    //fx
    public RData m_ExplosionFX;
    public RData m_GroundPulseFX;
    public RData m_ActivationFX;

    //data
    public int m_FlatDamageExplosion = 100;
    public int m_NbOfPulses = 5;
    public float m_ExplosionAttackPercent = 5;
    public float m_ExplosionDelay = 3;
    public float m_CircleRadius = 8;
    public float m_ExplosionDiameter = 2;
    public float m_PopAnimSpeedMultiplier = 0.3f;
    public float m_WaitAppearSfx = 0.5f;
    public float m_WaitExplosionSfx = 1;
}
