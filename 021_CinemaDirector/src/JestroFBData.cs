/*
 * Inspector-authored settings for a forbidden boss fight: effect references, timings and damage
 * intervals grouped under a header per attack, weighted summon tables, and per-phase values. Phase
 * data is split across parallel arrays (m_AttackPhases and the ByPhase arrays), each created with
 * three entries, so a phase index refers to matching slots in every array. Resizing one array in
 * the inspector does not resize the others.
 */
using BelmeZa;
using UnityEngine;

public class JestroFBData : ForbiddenBossData
{
    public RData m_ImpactLarge;
    public RData m_ElectricOrbImpact;

    public RData m_PillarPortalFX;
    public RData m_Pillar;
    [Header("Summon Minions")]
    public Summon[] m_MinionSummonData;
    [HideInInspector]
    public float m_MinionSummonTotalWeight;
    public int m_StoneCallSpawnRadius;
    public Summon[] m_StoneCallData;
    [HideInInspector]
    public float m_StoneCallTotalWeight;
    [Header("Pillar's Ascension")]
    public float m_PillarCastingTime;
    public float m_ElectricFissureDuration;
    public float m_ElectricFissureDamageInterval;
    public RData m_TeleportFX;
    public RData m_CastFX;
    public RData m_MagicRuneFX;
    public RData m_MagicRuneGlowFX;
    public RData m_JestroPillarAppearFX;
    public RData m_JestroPillar;
    public RData m_ThreeFissuresFX;
    public RData m_BannerFlammesFX;
    [Header("Cosmic Ray")]
    public float m_CosmicRayAnticipation;
    public float m_CosmicRayDuration;
    public float m_CosmicRayDamageInterval;
    public float m_CosmicRaySpeed;
    public RData m_CosmicRayFX;
    public RData m_CosmicRayAccumulationFX;
    [Header("Destructive Storm")]
    public float m_ElectricalDomeDamageInterval;
    public float m_DestructiveStormDuration;
    public float m_LightningBoltInterval;
    public float m_ParalyzeDuration;
    public float m_DelayAfterLastLightningBolt;
    public float m_ElectricOrbSpeed;
    public float m_ElectricOrbLaunchInterval;
    public RData m_DomeOfElectricity;
    public RData m_TargetFollow;
    public RData m_LightningStrike;
    public RData m_ElectricOrb;
    [Header("Colossus Crush")]
    public float m_SlowEffect;
    public float m_SlowDuration;
    public RData m_ColossusCrushFX;
    [Header("Stunned")]
    public float m_DropStunDuration;

    /// <summary>
    /// One entry per phase, each holding the attack order and waits for that phase.
    /// </summary>
    public AttackPhase[] m_AttackPhases = new AttackPhase[3];
    [Header("Erupting Pillars")]
    public int[] m_PillarCountByPhase = new int[3];
    [Header("Stone Call")]
    public int[] m_StoneCallCountByPhase = new int[3];
    public bool[] m_IsRegenerativeArmorByPhase = new bool[3];
    [Header("Pillar's Exposure")]
    public float[] m_PillarExposureTimeByPhase = new float[3];

    [System.Serializable]
    public struct AttackPhase
    {
        public JestroAttack[] m_AttackSequence;
        public int m_MissedExposureAttackIndex;
    }

    [System.Serializable]
    public struct JestroAttack
    {
        /// <summary>
        /// The attack kind is a JestroFB state-enum value, paired with the wait time below.
        /// </summary>
        public JestroFB.JESTRO_FINAL_BATTLE_STATE m_AttackType;
        public float m_WaitTime;
    }
    [System.Serializable]
    public struct Summon
    {
        /// <summary>
        /// One entry of a summon table: an enemy type and its float chance.
        /// </summary>
        public EEnemy m_SummonType;
        public float m_SummonChance;
    }
}
