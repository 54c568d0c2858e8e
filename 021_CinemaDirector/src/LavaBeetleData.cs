/*
 * Lava beetle effects and tuning, including the animator speed used while attacking.
 */
using UnityEngine;
using BelmeZa;

public class LavaBeetleData : RotatingEnemyData
{
    public RData m_AttackImpact;

    public RData m_AttackTrail;

    public RData m_Death;

    public float m_PuddleDmgDuration = 5f;

    public float m_AnimatorAttackSpeed = 1.5f;
}
