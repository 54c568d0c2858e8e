/*
 * Tuning values for a tornado variant that throws bowling balls: FX references, per-ball damage,
 * throw interval, hit area, knockback, dissolution timing and the throw distance range. These sit
 * on top of the inherited tornado settings.
 */
using BelmeZa;
using UnityEngine;

public class BowlingCycloneData : AbstractTornadoData
{
    public RData m_CastingFX;

    public RData m_ProjectileFX;
    public RData m_ImpactFX;
    public RData m_DissolutionFX;

    [Header("BowlingBall Hit Data")]
    public int m_FlatDamageBall;

    public float m_AttackPowerBall;

    [Header("Power Behavior")]
    public float m_BallThrowInterval;

    public float m_BallHitAOERange;
    public float m_KnockBackStrength;
    public float m_BallDissolutionStartTime;

    [Header("Cyclone Options")]
    public float m_MAXBallThrowDistance;

    public float m_MINBallThrowDistance;
}
