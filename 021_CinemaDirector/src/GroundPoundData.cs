/*
 * Ground pound settings: explosion damage, radius and delay, stun lengths and FX.
 * GroundPoundExplosion reads only the first stun entry.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class GroundPoundData : PowerData
{
    public float m_AttackPowerPercent = 10.0f;
    public int m_ExplosionFlatBaseDamage = 10;
    public float m_ExplosionRadius = 8.0f;
    public float m_ExplosionDamageDelay = 0.25f;
    public List<float> m_StunDuration;
    public RData m_GroundPoundExplosion;
    public RData m_ReceiveHitRData;
}
