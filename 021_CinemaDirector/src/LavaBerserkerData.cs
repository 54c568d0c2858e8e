/*
 * Tuning for the berserker: slash and shield effects, cooldowns, shield duration, reflected-damage
 * fraction and melee range.
 */
using BelmeZa;

public class LavaBerserkerData : EnemyData
{
    public RData m_SlashFX;
    public RData m_WarcryFX;
    public float m_AttackCooldown = 3f;
    public float m_ShieldCooldown = 20f;
    public float m_ShieldDuration = 10f;
    public float m_ReceivedDamageMultiplier = 0.2f;
    public float m_MeleeAttackRange = 1f;
}
