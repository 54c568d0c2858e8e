/*
 * Tuning values for the lava guardian: attack cooldowns, shatter strike reach and knockback, and
 * its FX.
 */
using BelmeZa;
using UnityEngine;

public class LavaGuardianData : EnemyData
{
    public float m_AttackCooldown;

    public float m_ShatterStrikeRange;
    public float m_ShatterStrikeCooldown;
    public float m_ShatterStrikeKnockback;
    public RData m_HitShatterStrikeFX;
    public RData m_ExplosionShatterFX;
}
