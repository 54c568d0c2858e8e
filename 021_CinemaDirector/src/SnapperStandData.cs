/*
 * Tuning values for the snapper stand power: the falling shells' hit count and damage, fall
 * height, launch force and random spread, timings, sound names, and FX references with colors.
 */
using System.Collections.Generic;
using BelmeZa;

public class SnapperStandData : PowerData {
    public int m_ShellHitCount = 10;
    public int m_FlatBaseDamage = 100;
    public float m_AttackPercentDamage = 12.5f;
    public float m_FallingHeight = 20f;
    public float m_ShellStartingForce = 15f;
    /// <summary>
    /// The default spread bounds are -10 and 10.
    /// </summary>
    public float m_ShellMaxRandom = 10f;
    public float m_ShellMinRandom = -10f;
    public float m_ShellLookAtDistance = 5;
    public float m_ExplodeDuration = 1;
    public float m_ShadowDuration = 0.5f;
    public string m_ShellHitSfxLinkage = "SnapperStand_CollisionSFX";
    public string m_CrackSfxLinkage = "SnapperStand_HitGroundSFX";
    public string m_FallingSFX = "SnapperStand_FallingSFX";
    public string m_ExplodeSFX = "SnapperStand_ExplosionSFX";
    public RData m_ShellFX;
    public RData m_CrackFX;
    public RData m_ExplosionFX;
    public List<FXColor> m_ExplosionFXColor;
    public RData m_ImpactFX;
    public List<FXColor> m_ImpactFXColor;
    public RData m_ShadowFX;
}
