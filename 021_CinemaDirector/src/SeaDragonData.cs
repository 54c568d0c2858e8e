/*
 * Inspector settings for Sea Dragon: trail and wave FX, how often trail colliders are dropped, and
 * the wave's damage, speed and timing. SeaDragonWave reads it directly.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class SeaDragonData : PowerData
{
    public RData m_TrailFX;
    public RData m_ColliderFX;
    public RData m_WaveFX;
    public RData m_DragonFX;
    public RData m_CastEndFX;
    public RData m_WaveCrashFX;
    public RData m_TrailFX_Single;

    public float m_ColliderDropFrequency;
    public bool m_UseOnlyDistanceForColliderDrop;
    /// <summary>
    /// Hidden from the inspector. SeaDragonWave uses it as the source of its wave hits.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster;

    //Movement variables
    public float SpeedModifier = 0.5f;

    //Wave Power
    public int m_WaveFlatBaseDamage = 10;
    public float m_WaveAttackPowerPercent = 90;

    /// <summary>
    /// Units per second. SeaDragonWave divides it by each segment's length to get how fast that
    /// segment is covered.
    /// </summary>
    public float m_WaveSpeed = 3;
    /// <summary>
    /// Animator speed used once the wave starts its crush.
    /// </summary>
    public float m_WaveCrushSpeed = 0.5f;
    public float m_TrailDuration = 8;
    public float m_DelayBeforeWaveStart = 8;
    public float m_MinDistBetweenTrailCollider = 2;
    public float m_MaxTrailSegmentLifetime = 5;
}
