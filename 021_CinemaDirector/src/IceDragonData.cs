/*
 * Inspector tuning for the ice dragon power. It covers speed and attack modifiers, collider drops
 * along a trail, ice spike rise and shatter damage with its delay, trail segment spacing and
 * lifetime, and dragon and cast-end effects.
 */
using UnityEngine;

using BelmeZa;

public class IceDragonData : PowerData
{
    public float m_SpeedModifier = 0.25f;
    public float m_AttackModifier = 0.25f;    

    public RData m_ColliderFX;
    /// <summary>
    /// m_UseOnlyDistanceForColliderDrop is a flag stored beside this frequency for choosing how
    /// colliders are dropped.
    /// </summary>
    public float m_ColliderDropFrequency;
    public bool m_UseOnlyDistanceForColliderDrop;

    public RData m_FX_IceSpikes;
    public int m_SpikeRiseFlatBaseDamage = 10;
    public float m_SpikeRiseAttackPowerPercent = 90.0f;
    public int m_SpikeShatterFlatBaseDamage = 10;
    public float m_SpikeShatterAttackPowerPercent = 90.0f;
    /// <summary>
    /// Seconds between the spike rise and the shatter damage, which each have their own flat damage
    /// and attack percent.
    /// </summary>
    public float m_DelayForShatterDamage = 1.0f;

    public RData m_TrailFX;
    public float m_MinDistBetweenTrailCollider = 2.0f;
    public float m_MaxTrailSegmentLifetime = 5.0f;
    
    public RData m_DragonFX;
    public RData m_CastEndFX;
    /// <summary>
    /// Seconds before the end of the dragon effect at which spikes are spawned.
    /// </summary>
    public float m_TimeBeforeEndOfFXToSpawnSpike = 1.0f;

    public RData m_TrailFX_Single;
}
