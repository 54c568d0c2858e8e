/*
 * Tuning for the chicken-spawning heal power: count, spawn interval, heal per chicken, distance
 * bands, drop height and lifetime.
 */
using BelmeZa;
using UnityEngine;

public class MajesticBenevolenceData : PowerData
{
    //	info
    public int ChickenCount;
    public float ChickenSpawnFrequency;
    public float ChickenHealValue;
    public float[] m_ElementDistanceList = {
            5f,
            10f,
            15.0f
        };
    public float m_ElementStartingY = 10.0f;
    public float m_ElementDuration = 10.0f;
}
