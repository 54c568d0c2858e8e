/*
 * Stores the effects, damage and gauge size a kinetic shield uses.
 */
using BelmeZa;

public class KineticShieldStatusEffectData : StatusEffectData
{
    public RData m_Explosion;
    public RData m_Gauge;

    public int m_ExplosionDamage;
    public float m_GaugeMaxHpPercent;
}
