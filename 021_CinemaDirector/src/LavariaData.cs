/*
 * Inspector-edited configuration for the Lavaria enemy, built on EnemyData. It holds health-based
 * phases, per-attack cooldown and distance entries, numeric tuning grouped by attack under
 * headers, and RData references for effects. The two small serializable classes nest inside it, so
 * they are edited inline in the inspector.
 */
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class LavariaPhase
{
    /// <summary>
    /// The phase's end point, given as a health percentage. Each phase pairs this value with the
    /// set of attacks listed below it.
    /// </summary>
    public float m_HealthPercPhaseEnd;
    public LavariaAttack[] m_Attack;
}

[System.Serializable]
public class LavariaAttackData
{
    public LavariaAttack m_Attack;
    public float m_CoolDown;
    /// <summary>
    /// Defaults to positive infinity, so every finite distance compared against it falls within it
    /// until a finite limit is set in the inspector.
    /// </summary>
    public float m_MaxDistanceLength = float.PositiveInfinity;
}

public class LavariaData : EnemyData
{
    [Header("Phases")]
    public LavariaPhase[] m_LavariaPhase;
	/// <summary>
	/// Unlike the phase arrays, this is a generic List of attack entries. Each entry pairs an
	/// attack with its cooldown and distance limit.
	/// </summary>
	public System.Collections.Generic.List<LavariaAttackData> m_AttackLavaria;

    [Header("Attacks")]
    public VenomBallData m_VenomBallData;
    

    [Header("Attack | Move")]
    public float m_MoveRotSpeed = 180;

    [Header("Attack 2 | Fire Breath")]
    public float m_FireBreathTripleRotSpeed = 70;
    public float m_FireBreathSingleRotSpeed = 90;
    public float m_FireBreathDuration = 5;

    [Header("Attack 3 | Back Stab")]
    public float m_BackStabInvisibleDuration = 2f;
    public float m_BackStabRadius = 2f;

    [Header("Attack 4 | Fire Wheel")]
    public float m_FireWheelDuration = 5;
    public float m_FireWheelRotSpeed = 45f;

    [Header("Attack 5 | Stun")]
    public float m_StunDuration = 5f;

    [Header("Attack 6 | Summon Ennemies")]
    public int m_SummonSpider1MinCount = 1;
    public int m_SummonSpider1MaxCount = 2;
    public int m_SummonSpider2MinCount = 2;
    public int m_SummonSpider2MaxCount = 3;

    [Header("Attack 7 | Venom Ball")]
    public int m_MinVenomBallCount = 5;
    public int m_MaxVenomBallCount = 7;

    [Header("FX")]
    public RData m_FXVenomBall;
    public RData m_FXFireBreathCharge;
    public RData m_FXFireBreathFace;
    public RData m_FXFireBreathBeam;
    public RData m_FXStabAura;
    public RData m_FXStabCharge;
    public RData m_FXStabScream;
    public RData m_FXStabSwipeGreen;
    public RData m_FXStabSwipeOrange;
    public RData m_FXFireWheelAura;
    public RData m_FXFireWheelBeam;
    public RData m_FXFireWheelShield;
    public RData m_FXSummonEnemyAura;
    public RData m_FXSummonEnemyCharge;

    /// <summary>
    /// An array rather than a single reference, so several effects can be assigned to a phase
    /// change.
    /// </summary>
    public RData[] m_FXPhaseChange;
}
