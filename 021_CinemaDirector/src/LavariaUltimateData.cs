/*
 * Serializable configuration for the Lavaria Ultimate boss: phases that pair a health threshold
 * with a set of attacks, per-attack cooldown and distance limits, movement and timing values,
 * nested data for each attack mode, effect assets, and the transforms that anchor the weapon,
 * face, shield effect and toss target on the model.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class LavariaUltimatePhase
{
    public float m_HealthPercPhaseEnd;
    public LavariaUltimateAttack[] m_AttackType;
}

[System.Serializable]
public class LavariaUltimateAttackData
{
    public LavariaUltimateAttack m_AttackType;
    /// <summary>
    /// Per-attack entry of the m_AttackUltimate list, so each attack type carries its own cooldown
    /// and range.
    /// </summary>
    public float m_CoolDown;    
    /// <summary>
    /// Defaults to positive infinity, so any finite distance compares below it unless a limit is
    /// set in data.
    /// </summary>
    public float m_MaxDistance = float.PositiveInfinity;
}

public class LavariaUltimateData : EnemyData
{
    public float m_RotationSpeed = 200.0f;
    /// <summary>
    /// Kept apart from m_TossAttackData.m_RotationSpeed, which LavariaUltimateWeapon uses to spin
    /// the thrown weapon itself.
    /// </summary>
    public float m_TossAttackRotSpeed = 75.0f;
    public float m_IdleDuration = 1.0f;
    public float m_PowerActivationBallSpeed = 5.0f;
    public LavariaUltimatePhase[] m_LavariaPhase;
    public List<LavariaUltimateAttackData> m_AttackUltimate;
    public float m_PowerActivationBallDelay;
    public SpinAttackData m_SpinAttackData;
    public TossAttackWeaponData m_TossAttackData;
    public IncinerateAttackData m_IncinerateAttackData;
    public VenomBiteAttackData m_VenomBiteAttackData;
    public BeetleBombAttackData m_BeetleBombAttackData;
    public PatrolModeData m_PatrolModeData;

    public RData m_SpinAttackAura;

    public RData m_TossAttackAura;
    public RData m_Weapon;
    public RData m_WeaponImpact;
    public RData m_WeaponTrail;

    public RData m_IncinerateAura;
    public RData m_IncinerateVortex;
    public RData m_IncinerateCharge;

    public RData m_VenomBiteAura;
    public RData m_VenomBitVortex;
    public RData m_VenomBiteCharge;

    public RData m_BeetleBomb;
    public RData m_Target;
    public RData m_ShieldOfAbsorbtionFX;
}

public class LavariaUltimateVisualReference : EnemyVisualReference
{
    public Transform m_WeaponTransform;
    public Transform m_WeaponLeftSideTransform;
    public Transform m_WeaponRightSideTransform;
    public Transform m_FaceTransform;
    public Transform m_ShieldOfAbsorbtionFxSpawn;
    public Transform m_TossAttackTarget;
}
