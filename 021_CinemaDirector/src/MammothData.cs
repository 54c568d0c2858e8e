/*
 * Tuning for the stomping power: hit damage, area radius, squish duration, feet and impact timing,
 * step spacing, camera shake, FX and the first-step offset.
 */
using BelmeZa;
using UnityEngine;

public class MammothData : PowerData
{
    public int m_FlatDamage = 100;
    public float m_AttackPower = 5;
    public float m_AOERange = 6;
    public float m_StunDuration = 4;
    public float m_FeetStartDelay = 1.5f;
    public float m_ImpactDelay = 1;
    public float m_DelayBetweenStep = 2;
    public float m_DistanceByStep = 20;

    public CamShake m_CamShake;
    public RData m_FeetFX;
    public RData m_ImpactFX;
    public RData m_ShadowFX;
    public Vector3 m_FeetSpawnOffset = new Vector3(13,0,0);
}
