/*
 * Serialized tuning for the spin drifter power: effect references, light count, vortex diameter,
 * pull duration, force and direction, wave and wave crash timers, and base damage, attack percent
 * and knock-up strength.
 */
using UnityEngine;
using BelmeZa;

public class SpinDrifterData : PowerData
{
    public RData m_ActivateFX;
    public RData m_LightingFX;
    public RData m_PullTrailFX;
    public RData m_RainFX;
    public RData m_WaveFX;
    public RData m_WaveCrashFX;
    public RData m_ImpactFX;

    public int m_LightNumber = 6;
    public float m_VotexDiameter = 4;
    public float m_PullDuration = 2;
    public float m_PullForce;
    public Vector3 m_PullDirection;
    public float m_WaveTimer = 1.0f;
    public float m_WaveCrashTimer = 1.0f;

    public int m_FlatBaseDamage = 100;
    public float m_AttackPowerPercent = 7.5f;
    public float m_KnockUpStrength = 30.0f;
}
