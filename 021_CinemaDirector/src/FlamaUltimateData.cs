/*
 * Inspector-tunable values for the FlamaUltimate enemy, extending EnemyData. It holds distances,
 * durations and delays for the hammer, bomb, cyclone, ice dragon and slime blast moves, RData
 * effect entries, a position offset and the list of phases.
 */
using BelmeZa;
using UnityEngine;

public class FlamaUltimateData : EnemyData
{
    public float m_MinDistToFlee = 6f;
    public float m_HammerLineDist = 10f;
    public float m_HammerLineSpacing = 1f;
    public float m_HammerLineMultilineAngle = 30f;
    public float m_HammerHitDelay = 0.75f;
    public float m_HammerMinDistFromKnight = 8f;
    /// <summary>
    /// FlamaUltimateHammer copies this value into its thrower's m_HammerDamageCooldown after each
    /// hit. Every hammer from that thrower skips damage while that shared value is above zero.
    /// </summary>
    public float m_HammerDamageCooldown = 0.5f;
    public float m_HammerBombExploseDelay = 4f;
    public float m_HammerBombFallDistFromPlayer = 2f;
    public float m_CycloneDuration = 3f;
    public float m_CycloneStunDuration = 3f;
    public float m_CycloneMinDistFromKnight = 8f;
    public float m_IceDragonCircleRadius = 5f;
    public float m_IceDragonCirclingDuration = 7f;
    public float m_IceDragonTrailSegmentMaxLifetime = 3f;
    public float m_IceDragonTimeBeforeEndOfFXToSpawnSpike = 1f;
    public float m_IceDragonSwitchTargetDistance = 4.5f;
    public float m_IceDragonRayCastDistance = 1.5f;
    public float m_IceDragonSelfStunDuration = 5f;
    public float m_SlimeBlastPostRainWaitDuration = 4f;
    public float m_SlimeBlastMinDistToAttack = 1.5f;
    public float m_SlimeBlastStunDuration = 0.1f;
    public float m_SlimeBlastSelfStunDuration = 5f;
    public float m_SlimeBlastLowerShieldTime = 0.25f;
    public float m_SelfStunIceDragonAdditionalDelay = 0.4f;
    public RData m_FireHammerRData;
    public RData m_FireBombRData;
    public RData m_FireBombTelegraphRData;
    public RData m_FireBombBombRData;
    public RData m_FireCycloneRData;
    public RData m_FlyingFireHeadRData;
    public RData m_FlyingFireTrailRData;
    public RData m_DeathBlazeBigRData;
    public RData m_DeathBlazeSmallRData;
    public RData m_DeathExplosionRData;
    public RData m_FlameWreckHammerRData;
    public RData m_FlameWreckSwordRData;
    public float m_SlimeBlastRadius;
    public Vector3 m_FlamaPositionFromCenter;
    /// <summary>
    /// Each entry is a FlamaUltimatePhase, which holds a max HP, a damage factor and that phase's
    /// timed actions.
    /// </summary>
    public FlamaUltimatePhase[] m_Phases;
}
