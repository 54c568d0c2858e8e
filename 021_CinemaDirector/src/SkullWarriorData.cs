/*
 * Holds tuning for the skull warrior: a per-attack list of cooldowns and reach, fire vortex phase
 * timings, slow strength and radius, and effect references.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class SkullWarriorAttackData
{
    public SkullWarriorAttack m_Attack;
    public float m_CoolDown;
    /// <summary>
    /// The infinite default lets the attack start at any distance from the target.
    /// </summary>
    public float m_MaxDistanceLength = float.PositiveInfinity;
}

// Data specific to Skull Warrior...
public class SkullWarriorData : EnemyData
{
    public List<SkullWarriorAttackData> m_AttackSkullWarrior;

    // Bash
    public RData m_FXBashHit;

    // Fire Vortex
    public float m_EnergyBuildUpDelay = 2.5f;
    public float m_EnergyExplosionDuration = 3.0f;

    public RData m_FXFireVortexEnergy;
    public RData m_FXFireVortexExplosion;
    public RData m_FXFireVortexVortex;
    public float m_SlowEffect = 0.5f;
    public float m_SlowZone = 3;
}
