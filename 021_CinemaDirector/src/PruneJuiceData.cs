/*
 * Designer-tuned settings for the prune juice power. PruneJuicePower reads the damage numbers to
 * build its two HitData and the drop radius to place juices, and passes the whole object on to
 * each PruneJuice.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class PruneJuiceData : PowerData
{ 
    /* -=-=-=- TWEAKS -=-=-=- */
	public RData m_AuraFX;
	public List<FXColor> Color_PruneJuice_Activate;
	public RData m_PruneJuiceFX;
    public RData m_PruneJuiceTrailFX;
    public RData m_PruneJuiceConfuseFX;
    public RData m_PruneJuiceExplosionFX;
    public RData m_PruneJuiceIdleFX;
    public RData m_ToxicPerfumeDamageZoneFX;
	
    /// <summary>
    /// These poison values feed m_PoisonHitData in PruneJuicePower.DropPruneJuice.
    /// </summary>
    public int m_PoisonBaseDot = 25;
    public float m_PoisonDotAP = 1.0f;
    public float m_PoisonHitFrequency = 1.0f;
    
    public bool m_UseOnlyDistanceForColliderDrop = false;

    public float m_MinDistBetweenTrailCollider = 0.1f;
    public float m_ColliderDropFrequency = 0.5f;
    public float m_MaxToxicPerfumePuffLifetime = 5.0f;

    public string m_FallingSFX;
    public string m_ExplosionSFX;
    public string m_LoopSFX;
    public string m_GazSFX;

    /// <summary>
    /// These gas values feed m_PruneJuiceHitData, the first hit data handed to each PruneJuice.
    /// </summary>
    public int m_GazBaseDot = 25;
    public float m_GazDotAP = 1.0f;
    public float m_GazHitFrequency = 1.0f;

    /// <summary>
    /// Radius around the caster within which juice drop points are picked before being clamped into
    /// the arena.
    /// </summary>
    public float m_JuiceZoneRadius = 5;
    public float m_ExplosionRadius = 5;
}
