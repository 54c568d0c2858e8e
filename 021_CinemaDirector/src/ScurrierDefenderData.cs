/*
 * Defender tuning: attack cooldown, range, hit interval and spear effects.
 */
using BelmeZa;

public class ScurrierDefenderData : EnemyData
{
    public float m_PiercingStrikeCooldown;
    public float m_PiercingAttackRange;
    public float m_StrikeDmgInterval;
    public RData m_PiercingStrikeCharge;
    public RData m_PiercingStrikeRelease;
}
