/*
 * Tornado tuning with added healing-particle effects, heal percentage, particle count, hits per
 * throw and an immunity switch.
 */
using BelmeZa;
using ObreVik;
using UnityEngine;

public class SpiritVortexData : AbstractTornadoData
{
    public RData m_FX_SpiritVortexActivate = null;
    public RData m_FX_SpiritVortexHealingParticles = null;
    public RData m_FX_MajesticBenevolence_Heal;

    public float m_HealPercentage = 0.2f;
    public int m_NbHealingParticles = 1;
    public int m_HitPerHealParticle = 2;
    public bool m_RespectImmunity = true;
}
