/*
 * Holds the tunable settings and FX references for the Rat Tide power as fields with default
 * values, on top of the shared PowerData fields. It contains no logic.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class RatTideData : PowerData
{
    // - Prefab & Libray Assets -
    public RData m_ActivateFX;
    public RData m_RatFX;
    public RData m_ImpactFX;

    // - Specific RatTide Values -
    public float m_ConeAngle = 30.0f;
    public int m_RatAmount = 9;
    public float m_Speed = 10.0f;
    public int m_RatBaseDamage = 75;
    public float m_RatAP = 3.0f;
    public int m_PoisonBaseDamage = 25;
    public float m_PoisonAP = 1.0f;
    public float m_PoisonFrequency = 1.0f;
    public float m_RatDuration = 4.0f;

    public float m_RandomWaitMaxDelay = 0.25f;
    /// <summary>
    /// This min and max bound one range; nothing here checks that the min does not exceed the max.
    /// </summary>
    public float m_IntraZigzagIntervalDelayMin = 0.1f;
    public float m_IntraZigzagIntervalDelayMax = 0.25f;
    public float m_ZigzagAngleFromStraightLine = 30.0f;
    public bool m_RandomInitialAngleDirection = true;

    public float m_SpawnBehindPlayerUnits = 1.0f;
    public float m_MinTimeBetweenSqueakSFX = 0.1f;

    /// <summary>
    /// Starts as an empty list, so a newly constructed instance never has it null.
    /// </summary>
    public List<FXColor> m_ImpactFXColor = new List<FXColor>();
}
