/*
 * Holds inspector-tunable settings for a tornado power: effect reference, hit frequency, damage,
 * move speed, spawn distance and delay before retornading.
 */
using UnityEngine;
using BelmeZa;

public abstract class AbstractTornadoData : PowerData
{
    public RData m_TornadoFX;
    public float m_HitFrequency = 1f;
    public int m_HitFlatBaseDamage = 50;
    public float m_HitAttackPowerPercent = 1f;
    public float m_MoveSpeed = 3f;
    public float m_SpawnDistance = 3f;
    public float m_DelayBeforeRetornading = 1f;
}
