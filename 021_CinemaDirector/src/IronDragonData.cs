/*
 * Holds the inspector settings for the Iron Dragon power: effect references, hit damage, knockback
 * and stun, falling-junk timing and area, and sound names. IronDragonPower uses them to build its
 * shared HitData, to place and time the junk and its area hits, and to start and fade the loop
 * sound.
 */
using UnityEngine;

public class IronDragonData : PowerData
{
    [Header("VFX")] public BelmeZa.RData m_BoltFX;
    public BelmeZa.RData m_GearFX;
    public BelmeZa.RData m_AuraFx;
    public BelmeZa.RData m_TrailFx;
    public BelmeZa.RData m_CollisionFx;
    public BelmeZa.RData m_CastingFx;
    public FXColor[] m_CastingFxColor;
    public BelmeZa.RData m_ImpactFX;

    [Header("Trail Data")]
    public int m_FlatDamage = 50;

    public float m_AttackPercent = 2.5f;
    public float m_DropFrequency = 0.25f;
    public float m_ColliderDuration = .5f;
    public float m_KnockBackForce = 25;
    public float m_KnockBackRadius = 3;
    public float m_StunDuration = 2;
    public float m_MinDistBetweenDrops = 0.5f;

    [Header("Falling Junks Params")]
    public float m_FallingFrequency = .5f;

    /// <summary>
    /// Distance behind the caster's facing where junk is centred before the random spread of
    /// m_SpawnRadius.
    /// </summary>
    public float m_FallingDistanceBehindKnight = 2;
    public float m_SpawnRadius = 1f;
    public float m_JunkLifetime = 2;
    public float m_AOERange = 2.5f;
    [Header("SFX")] public string m_AppearSfx = "IronDragonAppear";
    public string m_HitSfx = "IronDragonHit";
    public string m_FallSfx = "IronDragonFall";
    public string m_LoopSfx = "IronDragonLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public float m_AuraFxDuration = 2.6f;
    /// <summary>
    /// Also sets how long the power waits before starting the loop sound.
    /// </summary>
    public float m_TrailFxDelay = 1.3f;
}
