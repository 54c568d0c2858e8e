/*
 * Settings for the damage-returning power: flat and percentage return damage, projectile speed,
 * effects and the looping sound.
 */
using UnityEngine;
using BelmeZa;

public class DragonOfJusticeData : PowerData
{
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercentToReturn;
    public float m_ProjectileSpeed = 0.2f;
    public RData m_ProjectileFX;
    public RData m_ImpactFX;
    public RData m_AuraFX;

    public string m_MagicLoopSfxLinkage = "MagicLoop_SFX";
}
