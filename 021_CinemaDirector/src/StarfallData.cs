/*
 * Serialized settings for the starfall power: effect references, meteor damage, aura range and the
 * seconds between meteor waves.
 */
using UnityEngine;
using BelmeZa;

public class StarfallData: PowerData
{
    public RData m_AuraFX;
    public RData m_MeteorFX;
    public RData m_ExplosionFX;
    public RData m_BurstFX;
    public int   m_FlatBaseDamage       = 10;
    public float m_AttackPowerPercent   = 40;
    public int   m_AuraRange            = 3;
    public float m_StarSpawnCD          = 2;
}
