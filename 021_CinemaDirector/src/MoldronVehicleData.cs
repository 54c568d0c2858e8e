/*
 * Serialized tuning container that extends EnemyData and has no behavior: phase health thresholds,
 * basic hit values, turn and exhaustion timings, per-attack settings and effect references.
 */
using UnityEngine;

public class MoldronVehicleData : EnemyData
{
    public float[] m_MinimumPhaseHpPercentage;

    public float m_BasicDamageRadius;
    public float m_BasicDamageKnockback;

    public float m_AngularSpeed;
    public float m_ExhaustedTime;

    public SeismicSlamData m_SeismicSlamData;
    public StraightRushData m_RushData;
    public MineSalvoData m_MineSalvoData;
    public GreatWallsData m_GreatWallsData;

    public BelmeZa.RData m_AttackRData;
    public BelmeZa.RData m_ExhaustSmoke;
    public BelmeZa.RData m_ExhaustMineSalvoData;
    public BelmeZa.RData m_ExhaustStraightRush;
    public BelmeZa.RData m_PhaseChange2FX;
    public BelmeZa.RData m_PhaseChange3FX;
}
