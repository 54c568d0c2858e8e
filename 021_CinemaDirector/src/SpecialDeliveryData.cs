/*
 * Serialized tuning for the special delivery power: effect references, hit damage and explosion
 * range, heal share, spawn distance, explosion delay, and memory bit amounts and scale.
 */
using UnityEngine;
using BelmeZa;

public class SpecialDeliveryData : PowerData
{
    public RData m_RocketFX;
    public RData m_ExplosionFX;
    public RData m_LandingFX;

    public int m_FlatBaseDmg = 10;
    public float m_PowerAttackPercent = 2.5f;
    public float m_ExplosionRange = 8f;
    public float m_HealAmountPercent = 0.15f;

    public float m_SpawnDistance = 3f;
    public float m_ExplosionDelay = 3f;

    public int m_MemoryBitsMinAmount = 95;
    public int m_MemoryBitsMaxAmount = 100;
    public float m_MemoryBitScaling = 2;
}
