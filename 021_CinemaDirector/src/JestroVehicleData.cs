/*
 * Serialized configuration for the vehicle boss, with no behaviour of its own. The boss is split
 * into phases, and each phase ends at a health percentage, lists its attacks and sets short and
 * long idle times. A separate list pairs each attack with a priority and a cooldown. The remaining
 * fields hold RData effect references, timing values and sub-data objects for named moves such as
 * the catapult, surprise, maelstrom, mightiness and Sparkk attacks. The classes are plain
 * containers that are filled in the Unity inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System;

[System.Serializable]
public class JestroVehiclePhase
{
    public float m_HealthPercPhaseEnd;

    public JestroVehicleAttack[] m_Attack;

    public float m_ShortIdle = 1;

    public float m_LongIdle = 4;
}

[System.Serializable]
public class JestroVehicleAttackData
{
    public JestroVehicleAttack m_Attack;

    /// <summary>
    /// Range only shapes the inspector slider to 0..100; a value assigned from code is not clamped.
    /// </summary>
    [Range(0, 100)]
    public float m_Priority;

    public float m_Cooldown;
}

public class JestroVehicleData : EnemyData
{
    public JestroVehiclePhase[] m_JestroVehiclePhase;

    public List<JestroVehicleAttackData> m_JestroVehicleAttack;

    public RData m_FirstPhaseChangeVFXRData;

    public RData m_SecondPhaseChangeVFXRData;

    public float m_TeleportDissolveSpeed = 5;

    public RData m_SparkkAttackHorizontalSmall;

    public RData m_SparkkAttackHorizontal;

    public RData m_SparkkAttackHitFXRData;

    public RData m_TeleportSmokeVFXRData;

    public SparkkAttackData[] m_SparkkAttackData;

    public float m_RemoveStunFXAfter = 1;

    public JestroVehicleMightinessData m_MightinessData;

    public RData m_MightinessVehicleVFXRData;

    public RData m_MightinessJestroVFXRData;

    public RData m_MightinessSparkkVFXRData;

    public SparkkChargeData m_SparkkChargeData;

    public JestroSurpriseData m_JestroSurpriseData;

    public RData m_JestroSurpriseRData;

    public RData m_JestroSurpriseActivateFXRData;

    public MaelstromOfDarknessAndFireData m_MaelstromOfDarknessAndFireData;

    public RData m_MealstromOfDarknessAndFireRData;

    public JestroVehicleCatapultProjectileData m_JestroVehicleCatapultProjectileData;

    public RData m_CalapultProjectileRData;

    public float m_CatapultDelayBetweenShots = 1.5f;

    public float m_CatapultInitialDelay = 3;

    public RData m_JestroVehicleSecretShaft;
}
