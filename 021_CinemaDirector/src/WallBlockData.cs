/*
 * Serialized tuning for the wall power: effect references, pillar size and timing, explode
 * duration, and the names of the sounds WallBlockPower plays.
 */
using UnityEngine;
using BelmeZa;

public class WallBlockData : PowerData
{
    public RData m_ActivateFX;
    public RData m_PilarEffectFX;
    public RData m_RockFX;
    public RData m_ExplodeFX;

    public float m_ExplodeDuration = 2f;
    /// <summary>
    /// Sets both the spacing between pillars and how many pillars fit across the arena.
    /// </summary>
    public float m_PillarWidth = 4.77f;
    public float m_PillarHeight = 5f;
    public float m_PillarRaiseTimeSeconds = 2f;

    public string m_HitGroundSound = "WallBlockHitGround_SFX";
    public string m_RaiseSound = "WallBlockRaise_SFX";
    public string m_ExplodeSound = "WallBlockExplode_SFX";
}
