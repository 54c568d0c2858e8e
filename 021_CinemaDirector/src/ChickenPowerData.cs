/*
 * Data-only asset: explosion damage, radius and FX, poison duration, a speed modifier percent,
 * aura and egg FX, summon interval and rain radius, and a caster reference.
 */
using BelmeZa;

/// <summary>
/// Tuning of the Chicken Power power.
/// </summary>
public class ChickenPowerData : PowerData
{
    public int m_ExplosionFlatBaseDamage;
    public CharacterController m_Caster;
    public float m_ExplosionAttackPowerPercent;
    public float m_PoisonDuration;
    public float m_SpeedModifierAttackPowerPercent;
    public RData m_FXAura;
    public float m_IntervalSummon;
    public float m_RainRadius;
    public RData m_FXExplosion;
    public float m_ExplosionRadius;
    public RData m_FXEgg;
}
