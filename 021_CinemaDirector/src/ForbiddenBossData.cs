/*
 * Enemy data for the forbidden boss, adding phase HP starting values, basic attack cooldown and
 * range, and three effect references.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenBossData : EnemyData
{
    public float[] m_PhaseHpStart;
    public float m_BasicAttackCooldown;
    public float m_BasicAttackRange;
    public RData m_ForbiddenCastFX;
    public RData m_ForbiddenIconFX;
    public RData m_ForbiddenArcFX;
}
