/*
 * Holds inspector-tuned values for the drill power: spin and drag behavior parameters, casting and
 * explosion color sets, effect references, damage-over-time stats, tornado, drill and explosion
 * timings and sizes, and sound names. The Header attributes group these fields into sections in
 * the Unity inspector.
 */
using BelmeZa;
using UnityEngine;

public class AlphaDrillData : PowerData
{
    //Behavior parameters
    public TwisterSpinBehavior.Params m_SpinParams;
    public DraggedBehavior.Params m_DraggedParams;

    //Colors
    [Header("Casting Data")]
    public FXColor[] m_CastingFxColorArray;
    public FXColor[] m_ExplosionFxColorArray;

    //VFX
    [Header("VFX")]
    public RData m_TornadoFx;
    public RData m_DrillFx;
    public RData m_CastingFx;
    public RData m_ExplosionFx;

    //Stats
    public int m_DOTFlatDamage = 25;
    public float m_DOTAttackPower = 1.5f;
    public float m_DOTHitFrequency = 1.0f;

    //Spin Data
    [Header("Tornado Data")]
    public float m_TornadoFxDelay = 0.25f;
    public float m_SpinRadius = 3.0f;

    //Drill Data
    [Header("Drill Data")]
    public float m_DrillAngleIncrementer = 10.0f;
    public float m_DrillSpawnDistance = 3.0f;
    public float m_DrillOutDelay = 1.0f;

    //Explosion Data
    [Header("Explosion Data")]
    public float m_ExplosionFxDuration = 2.0f;
    public float m_ExplosionFxRadius = 5.0f;
    public float m_ExplosionStrength = 70.0f;

    // SFX
    [Header("SFX")]
    public string m_AppearSfx = "AlphaDrillAppear";
    public string m_LoopSfx = "AlphaDrillLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_ExplosionSfx = "AlphaDrillExplosion";
    public string m_HitSfx = "AlphaDrillHit";
}
