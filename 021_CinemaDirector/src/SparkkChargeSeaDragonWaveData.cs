/*
 * Serialized tuning for the wave: hit FX, movement speed, turn rate and the minimum seconds
 * between hits.
 */
using BelmeZa;
using System;
using UnityEngine;

[Serializable]
public class SparkkChargeSeaDragonWaveData
{
    public RData m_WaveHitFXRData;
    public float m_Speed = 5f;
    public float m_RotationSpeed = 100f;
    public float m_WaveHitFrequency = 0.5f;
}
