/*
 * Pillar effects, the pound duration and the pillar hit frequency for FirestarterBloblin.
 */
using UnityEngine;
using BelmeZa;

public class FirestarterBloblinData : EnemyData
{
    public RData m_PillarOfFlame;
    public RData m_PillarOfFlameBurst;
    public float m_PoundDuration;
    public float m_PillarOfFlameHitFrequency;
}
