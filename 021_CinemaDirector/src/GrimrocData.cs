/*
 * Serialized tuning for the Grimroc boss: per-phase attack orders, effect references, the minion
 * type and cap, and the jump, squish, thump and stun numbers.
 */
using BelmeZa;
using UnityEngine;

public class GrimrocData : ForbiddenBossData
{
    [System.Serializable]
    public struct AttackPhases
    {
        public GrimrocData.AttackSequence[] m_AttackOrders;
    }

    [System.Serializable]
    public struct AttackSequence
    {
        public Grimroc.GRIMROC_STATE m_AttackType;
        public float m_AttackCooldown;
    }

    /// <summary>
    /// Indexed by the boss phase enum value. Each entry lists attacks in the order they repeat,
    /// with the cooldown that follows each one.
    /// </summary>
    public AttackPhases[] m_AttackPhases;
    public float m_SmashDistance;
    [Space(10)]
    public RData m_FXHurlRock;
    public RData m_FXJumpTarget;
    public RData m_FXHurlImpact;
    public RData m_FXHurlStoneGrab;
    public RData m_FXJumpImpact;
    public RData m_FXJumpTrail;
    public RData m_FXSmash;
    public RData m_FXThump;
    public RData m_FXThumpImpact;
    public RData m_FXThumpPlayerHit;
    public RData m_FXThumpWarning;
    public EEnemy m_HurlMonster;
    public int m_MaxSpawnedEnemies;

    public float m_JumpAnticipationTime;
    public float m_JumpAnticipationTimeShort;
    public float m_JumpStompRadius;
    public float m_JumpDamagePercent;
    public float m_SquishDuration;
    public float m_ThumpStunDuration;
    public float m_ThumpKnockbackStrength;
    public int m_ConsecutiveThumps;
    /// <summary>
    /// One radius per consecutive thump, used in order. The last one also sizes the warning ring.
    /// </summary>
    public float[] m_ThumpRadius;
    public float m_Phase2StunTime;
}
