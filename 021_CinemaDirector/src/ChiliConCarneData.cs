/*
 * Tuning data for a power: aura and explosion effects, damage values and explosion range.
 */
using BelmeZa;

public class ChiliConCarneData : GenericPowerData
{
    public RData m_AuraFX;
    public RData m_ExplosionFX;
    public float m_AttackPercent = 2f;
    public int m_BaseDamage = 75;
    public float m_ExplosionRange = 4f;

    public ChiliConCarneData()
    {
    }
}
