/*
 * Tunable values for this enemy: pound duration, spawn count, pound cooldown and pound range.
 */
using BelmeZa;
using UnityEngine;

public class BloblinData : EnemyData
{
    public float PoundDuration = 1f;
    [Range(0, 6)]
    public int GoblinToSpawn = 5;
    public float m_PoundAttackCooldown = 1.5f;
    public float m_PoundAttackRange = 5f;
}
