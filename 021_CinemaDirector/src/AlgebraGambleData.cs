/*
 * Holds the tuning for an Algebra Gamble power: flat damage, m_DamagePower, knockback force, drag
 * parameters, SFX names, and FX references with their activation, wait and duration values, each
 * given a default.
 */
using BelmeZa;
using UnityEngine;

public class AlgebraGambleData : PowerData
{
    //Damage
    public int m_FlatDamage = 75;
    public float m_DamagePower = 4f;
    public float m_KnockBackForce = 10f;

    public DraggedBehavior.Params m_DragParameters;

    //SFX
    [Header("SFX")]
    public string m_AppearSfx = "AlgebraGambleAppear";
    public string m_BeamSfx = "AlgebraGambleBeam";
    public string m_PullSfx = "AlgebraGamblePull";
    public string m_ExplosionSfx = "AlgebraGambleExplosion";

    //VFX
    [Header("VFX")]
    public RData m_ActivateFx;
    public RData m_ChargeFx;
    public RData m_EnergyAccumulationFx;
    public RData m_ExplosionFx;
    public RData m_PullTransform;
    public float m_ActivateFxActivation = 1f;
    public float m_ActivateFxWait = 0.5f;
    public float m_ChargeFxWait = 0.5f;
    public float m_ExplosionFxDuration = 1.5f;
}
