/*
 * Holds Rogul's tunable values as public fields for Unity to serialize: angles, speeds, timers,
 * radii and counts for the stone shard, stone path, ball launcher, cocoon and spike attacks, plus
 * a spawn cap and a distance limit from the combat center. It has no methods, so other code reads
 * these values, the effect handles and the attack order.
 */
using BelmeZa;
using UnityEngine;

public class RogulData : ForbiddenBossData {
    public float m_StoneShardAngle;
    public float m_StoneShardSpeed;

    public float m_StonePathMaxLength; // limit the distance the path can travel
    public float m_StonePathStunDuration;
    public float m_StonePathAngle;
    public float m_StonePathMoveForce;

    public int m_MaxSpawnedEnemies; // limits adds spawning at a time
    public float m_StoneBallLauncherCrumbleTimer;
    public float m_StoneBallLauncherAttackSpeed;
    public EEnemy m_StoneBallLauncherCrumbleEnemy;

    public float m_StoneCocoonTimer;
    public float m_StoneCocoonStunDuration;
    public float m_StoneCocoonShockwaveRadius;
    public float m_StoneCocoonDamageReduction;

    public int m_StoneSpikeCount;
    public float m_StoneSpikeCrumbleTime;
    public float m_StoneSpikeSpawnRadius;

    public float m_MaxDistanceFromCombatCenter;

    /// <summary>
    /// Effect handles, one for each visual the boss can play.
    /// </summary>
    public RData m_FxStoneShard;
    public RData m_FxStonePath;
    public RData m_FxStoneBallLauncher;
    public RData m_FxStoneCocoon;
    public RData m_FxStoneWall;
    public RData m_FxStoneSpike;
    public RData m_FxStoneBallLauncherEmerge;
    public RData m_FxStoneCocoonEmerge;
    public RData m_FxStoneCocoonShockwave;
    public RData m_FxStoneCocoonShockwaveLoop;
    public RData m_FxRogulEmerge;
    public RData m_FxRogulUnderground;
    public RData m_FxStonePathModuleA;
    public RData m_FxStonePathModuleB;
    public RData m_FxHitImpact;
    public RData m_FxShardImpact;
    public RData m_FxTarget;

    public float m_MovementDuration;
    /// <summary>
    /// Boss states kept as an array, so their order is set in data.
    /// </summary>
    public Rogul.ROGUL_STATE[] m_AttackOrder;
}
