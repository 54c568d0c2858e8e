/*
 * Holds the settings for the dynamite power: the height range, horizontal distance and depth range
 * for small dynamites, the spawn distance, and the effect references for dynamites, explosions and
 * shadow.
 */
using UnityEngine;
using BelmeZa;

public class DynamightyData : PowerData
{
    public float    m_MinSmallDynamiteHeight = 5.0f;
    public float    m_MaxSmallDynamiteHeight = 8.0f;
    public float    m_SmallDynamiteDistanceX = 4f;
    public float    m_MinSmallDynamiteDepth = -5.0f;
    public float    m_MaxSmallDynamiteDepth = 5.0f;

    public float    m_DistanceSpawnPosition = 2.0f;

    public RData    m_BigDynamite;
    public RData    m_SmallDynamite;
    public RData    m_BigExplosion;
    public RData    m_SmallExplosion;
    public RData    m_Shadow;
}
