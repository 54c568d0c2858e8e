/*
 * Tunable values for the spearmaster: four RData references, two attack cooldowns, two attack
 * ranges, the strike damage interval and the flee distance.
 */
using BelmeZa;

public class ScurrierSpearmasterData : EnemyData{
    public RData m_Spear;
    public RData m_PiercingStrikeCharge;
    public RData m_PiercingStrikeRelease;
    public RData m_SpearImpact;

    //Durations
    public float m_PiercingStrikeCooldown = 10;
    public float m_ThrowSpearCooldown = 3;
    public float m_PiercingAttackRange = 5;
    public float m_ThrowSpearRange = 20;
    public float m_StrikeDmgInterval = 0.2f;
    public float m_MinTargetDistToFlee = 10;
}
