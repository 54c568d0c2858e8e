/*
 * Serializable settings for one charge: FX to play, timings in seconds, speeds, turn limits,
 * damage and knockback scaling, and the sea dragon trail's settings.
 */
using System;
using BelmeZa;
using UnityEngine;

[Serializable]
public class SparkkChargeData
{
    //FX
    public RData m_EmpoweredSparkkFXRData;
    public RData m_ChargeHitFXRData;
    public RData m_ProtectiveDomeFXRData;
    public RData m_AnticipationFXRData;

    //Gameplay
    public float m_DelayBetweenChargeHit = 1f;
    public float m_DelayBeforeChargeWallCollisionChecks = 1f;
    public float m_ChargeSpeed = 1000f;
    public float m_ChargeTimeoutTime = 10f;
    /// <summary>
    /// Turns allowed per charge; with 2, the third wall hit or timeout ends the charge.
    /// </summary>
    public int m_MaxNumberOfChangeDirection = 2;
    public float m_ChangeDirectionRotationSpeed = 500f;
    public float m_ChangeDirectionMinimumDistance;
    public float m_DamageToEnemyMultiplier = 1f;
    public float m_KnockBackForce;
    public float m_SparkkWalkbackSpeed = 500f;

    public SparkkChargeSeaDragonTrailData m_SeaDragonData;
}
