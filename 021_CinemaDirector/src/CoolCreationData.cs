/*
 * Serialized values for a power: flat and attack-percent damage, damage diameter, spawn distance,
 * explosion delay, and its impact, explosion and tower effects.
 */
using UnityEngine;
using BelmeZa;


public class CoolCreationData : PowerData
{
    public int m_FlatBaseDmg                    = 100;
    public float m_PowerAttackPercent           = 10;
    public float m_DamageDiameter               = 4;
    public float m_SpawnDistance                = 5;
    public float m_ExplosionDelay               = 3;

    public RData m_ImpactFX;
    public RData m_ExplosionFX;
    public RData m_TowerFX;
}
