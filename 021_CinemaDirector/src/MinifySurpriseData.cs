/*
 * Settings for the shrink-and-grow power: three effect references, per-axis scale target and
 * speed, defense and speed multipliers, and two delays.
 */
using UnityEngine;
using BelmeZa;

public class MinifySurpriseData : PowerData {

    public RData m_ActivationFX;
    public RData m_BlueGlowFX;
    public RData m_WarningWavesFX;

    public Vector3 m_ScaleMultiplier = new Vector3(0.5f,0.5f,0.5f);
    public Vector3 m_ScaleSpeed = new Vector3{x=0.1f,y=0.1f,z=0.1f};
    public float m_DefenseMultiplier = 0.2f;
    public float m_SpeedMultiplier = 0.2f;
    public float m_DelayBeforeShrinkAndGrowth = 0.5f;
    public float m_WarningSpawnDelay = 0.2f;
}
