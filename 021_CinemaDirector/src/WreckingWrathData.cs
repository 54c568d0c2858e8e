/*
 * Inspector settings read by WreckingWrathPower: effect references, damage, ranges, timings,
 * speeds and the curves that shape the head's lunge, return and orbit.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class WreckingWrathData : PowerData
{
    [Header("FX")]
    public RData m_ChompChompFX;
    public RData m_AuraFX;
    public RData m_HitFX;
    public RData m_GroundImpactFX;
    public RData m_ForbiddenZoneFX;    

    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = .5f;

    [Header("Attack Values")]
    public int m_FlatDamage = 50;
    public float m_AttackPower = 3;
    public float m_AttackCD = 2;
    public float m_MaxRange = 12;
    public float m_AOEOnBite = 4;

    [Header("Movement Values")]
    public float m_TravelDuration = .5f;
    public float m_MaxHeight = 2;
    public float m_FirstAttackDelay = .5f;
    public float m_ReturnDelay = .25f;
    public float m_RotateSpeed = 60;
    public float m_HeadRotateSpeed = 80;
    public float m_HeadMaxRotation = 60;
    public float m_RotateStepDuration = 1;

    [Header("Sounds Delay")]
    public float m_LoopStartDelay = .5f;

    [Header("Movement Curves")]
    public AnimationCurve m_AttackHeightCurve = new AnimationCurve();
    public AnimationCurve m_AttackCurve = new AnimationCurve();
    public AnimationCurve m_ReturnCurve = new AnimationCurve();
    public AnimationCurve m_RotatingHeightCurve = new AnimationCurve();

    public List<FXColor> m_AuraColors = new List<FXColor>();
}
