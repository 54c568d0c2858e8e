/*
 * AtomicAcornPower tuning: effect resources, the self-hit fraction of caster HP, and elite or boss
 * damage.
 */
using UnityEngine;
using BelmeZa;

public class AtomicAcornData : PowerData
{
    public RData m_ProjectileFX;
    public RData m_CloudFX;

    public float m_LowerKnightHealthTo        = 0.2f;
    public int m_FlatBaseDamage              = 150;
    public float m_AttackPowerPercent         = 15;
}
