/*
 * Settings for the shrinking power: the flat and percentage values for the received-damage
 * modifier, the three particle effects, and the delays and scales used to shrink enemies and grow
 * them back.
 */
using BelmeZa;
using UnityEngine;


public class DownsizerData : PowerData
{
    public int m_FlatBaseDamage = 25;
    public float m_AttackPowerPErcent = 0.7f;
    public float m_ChanceToMiss = 0.2f;

    public RData m_ActivationFX;

    public RData m_ShrinkFX;

    public RData m_GrowFX;

    public float m_ShrinkGrowthDelay = 0.5f;
    public float m_WarningSpawnDelay = 0.2f;

    public Vector3 m_EnemyShrinkScale = new Vector3(0.5f, 0.5f, 0.5f);
    public Vector3 m_ScaleSpeed = new Vector3(0.1f, 0.1f, 0.1f);
}
