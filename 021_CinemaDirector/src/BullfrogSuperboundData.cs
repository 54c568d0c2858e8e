/*
 * Data-only asset: explosion radius and flat-plus-percent damage, an aura FX with its list of
 * FXColor values, summon and drop intervals, rain radius, and the jump FX.
 */
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Tuning of the Bullfrog Superbound power.
/// </summary>
public class BullfrogSuperboundData : PowerData
{
    public float m_ExplosionRadius;
    public int m_DommageExplosionFlatBaseDamage;
    public float m_DommageExplosionAttackPowerPercent;
    public RData m_FXAura;
    public List<FXColor> m_ColorAura;
    public float m_IntervalSummon;
    public RData m_FXFrogJumpUp;
    public float m_IntervalDrop;
    public float m_RainRadius;
    public RData m_FXFrogJumpDown;
}
