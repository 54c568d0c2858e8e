/*
 * Commander tuning: melee cooldown, plus the aura's effect, radius, damage modifier and speed
 * multiplier.
 */
using BelmeZa;

public class ScurrierCommanderData : EnemyData
{
    public float m_MeleeAttackCooldownDuration;
    public RData m_GenericAuraFX;
    public float m_AuraRadius = 15f;
    public float m_AuraDmgReduction = -.5f;
    public float m_AuraSpeedBoost = 2f;
}
