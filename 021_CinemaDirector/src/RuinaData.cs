/*
 * Serializable tuning data for the Ruina boss. Its attack schedule is a list of phases, and each
 * phase is an ordered list of attacks that pairs a Ruina state with a wait time. The remaining
 * fields are per-ability numbers and effect references, grouped under inspector headers.
 */
using System;
using BelmeZa;
using UnityEngine;

public class RuinaData : ForbiddenBossData
{
    /// <summary>
    /// One step of a phase: the Ruina state to use and the wait time that goes with it.
    /// </summary>
    [Serializable]
    public struct RuinaAttack
    {
        public Ruina.RUINA_STATE m_AttackType;
        public float m_WaitTime;
    }
    
    [Serializable]
    public struct AttackPhases
    {
        public RuinaAttack[] m_AttackOrders;
    }
    
    /// <summary>
    /// Each element is one phase with its own ordered attack list, so phases can differ in length
    /// and content.
    /// </summary>
    public AttackPhases[] m_AttackPhases;
    public float m_LaughDuration;
    /// <summary>
    /// Three separate cast times on one line; nothing here ties them to particular attacks.
    /// </summary>
    public float m_CastTime1, m_CastTime2, m_CastTime3;

    public RData m_FXWeapon;
    public RData m_FXZapKnight;

    [Header("Teleport")]
    public RData m_FXTeleport;
    
    [Header("Witch Circle")]
    public int m_MaxNumberOfEnemies;
    /// <summary>
    /// Three summon types for the witch circle, set alongside the enemy cap above.
    /// </summary>
    public EEnemy m_WitchCircleSummonType1, m_WitchCircleSummonType2, m_WitchCircleSummonType3;
    public RData m_FXInvocationCircle;

    [Header("Lightning Chaser")] public float m_LightningChaserSpeed;
    public float m_LightningChaserDuration;
    public float m_LightningChaserDeltaDuration;
    public float m_LightningChaserTargetSpeed;
    public RData m_FXMassiveLightningBolt;
    public RData m_FXTargetFollow;

    [Header("Kinetic Shield")] public float m_KineticHealthGauge;
    public float m_KineticDuration;
    public RData m_FXKineticShieldGauge;
    public RData m_FXKineticShieldExplosion;

    [Header("Chain Lightning")] public int m_ChainLightningMaxJumps;
    public float m_ChainLightningDistance1;
    public float m_ChainLightningDistance2;
    public float m_ChainLightningDistance3;
    public RData m_FXChainLightningWarning;
    public RData m_ChainLightningLink;
    public RData m_FXChainLightningProjectile;
    public RData m_FXChainLightningImpact;

    [Header("Electric Shield")] public float m_ElectricShieldDuration;
    public RData m_FXElectricShield;

    [Header("Proximity Shockers")] public float m_MineRange;
    public float m_MineExplosionDelay;
    public float m_MineDetonationDelay;
    public float m_MineStunTime;
    public RData m_MineFX;
    public RData m_MineExplosionFX;
    public RData m_MineDetonatedFX;

}
