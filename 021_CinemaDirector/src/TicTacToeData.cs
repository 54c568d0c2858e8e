/*
 * Inspector tuning read by TicTacToePower and TicTacToeSwords: sword damage-over-time values,
 * camera shakes, piece flight curves and timings, sword spin, and the effects spawned.
 */
using UnityEngine;
using BelmeZa;

public class TicTacToeData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public float m_HitFrequency;
    public EHitStrength m_HitStrength;
    public float m_DoTDuration;

    [Header("Behavior Settings")]
    public CamShake m_NormalShake;
    public CamShake m_FinalShake;
    public AnimationCurve m_HorizontalAnimationCurve;
    public AnimationCurve m_VerticalAnimationCurve;
    /// <summary>
    /// Serves both as the spacing between placed pieces and as the height of the spawn point they
    /// fly from.
    /// </summary>
    public float m_PieceOffset;
    public float m_PiecePlaceInterval;
    public float m_PlacementDuration;
    public float m_SwordRotationSpeed;
    public float m_SwordSpinningDuration;

    public RData m_XPieceFX;
    public RData m_OPieceFX;
    public RData m_SwordFX;
    public RData m_TornadoFX;
    public RData m_HitFX;
}
