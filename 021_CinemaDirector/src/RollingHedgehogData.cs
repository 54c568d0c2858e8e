/*
 * Holds the tunable settings for the rolling hedgehog power: its FX assets, the flat damage and
 * attack-power multipliers for the pass-through and final hits, and the spin, dash and knockback
 * values that RollingHedgehogPower reads.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class RollingHedgehogData : PowerData
{
    public RData m_SpinFX = null;
    public RData m_BigImpactFX= null;
    public RData m_SmallImpactFX = null;
    public RData m_TransparentFX = null;

    // Small impact hit
    public int m_PassThroughFlatDmg = 50;
    public float m_PassThroughAP = 1.5f;

    // Big Impact Hit
    public int m_FinalHitFlatDmg = 50;
    public float m_FinalHitAP = 3f;

    /// <summary>
    /// The seconds Spin takes to ramp its rotation step from 0 up to m_MaxSpinSpeed.
    /// </summary>
    public float m_SpinAccelarationTime = 0.5f;
    public float m_SpinDecelarationTIme = 0.5f;
    public float m_MaxSpinSpeed = 10f;
    public float m_DashForce = 100f;
    public float m_KnightHitKnockBackForce = 50f;
    /// <summary>
    /// RollingHedgehogPower wraps this in a WaitForSeconds once per unleash.
    /// </summary>
    public float m_DashCoolDown = 1f;
    public float m_EnemyKnockBackForce = 20f;
    public float m_EnemyKnockUpForce = 10f;
    /// <summary>
    /// Used as the y component of the knock-back direction, not as a force.
    /// </summary>
    public float m_KnockBackHeight = 1f;

    public List<FXColor> m_ImpactColors = new List<FXColor>();
}
