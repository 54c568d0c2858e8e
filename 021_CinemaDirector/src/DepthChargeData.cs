/*
 * Holds the tuning values for the depth charge power: damage and knockback, FX references, sound
 * names, timings, wait delays and floor impact colors. It has no logic of its own.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class DepthChargeData : PowerData
{
    //------------ Public members -------------------[]
    public int m_FlatDamage;
    public int m_PowerDamagePercent;
    public float m_KnockbackAmount;

    public RData m_ActivateFX;
    public float m_DiggingDuration;
    public float m_JumpingDuration;
    public float m_JumpOutBack = 1.5f;
    public RData m_ImpactFX;
    public RData m_InitialCrackFX;
    /// <summary>
    /// The sound fields default to fixed names, so they work unless they are changed in the data.
    /// </summary>
    public string m_EnterGroundSFX = "DepthCharge_EnterGround";
    public float m_JumpAttackRange;
    public string m_LoopSFX = "DepthCharge_Loop";
    public float m_SpeedMultiplier;
    public string m_HitSFX = "DepthCharge_Hit";
    public float m_WaitDelayToDig;
    public float m_SpinningSpeed;
    public float m_ClayWaitDelay;
    public float m_ArronWaitDelay;
    public float m_AxlWaitDelay;
    public float m_LanceWaitDelay;
    public float m_MacyWaitDelay;
    public RData m_WeaponFloorImpactFX;
    public RData m_JumpOutCollider;
    public List<FXColor> m_WeaponFloorImpactColor;
}
