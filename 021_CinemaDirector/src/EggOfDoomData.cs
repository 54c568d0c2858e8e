/*
 * Inspector values for the egg power: its effects, taunt and explosion radii, explosion damage and
 * the chicken's timings.
 */
using UnityEngine;
using BelmeZa;

public class EggOfDoomData : PowerData
{
    public RData m_FX_Activate;
    public RData m_FX_Chicken;
    public RData m_FX_Explosion;
    public RData m_FX_AggroRed;
    public float m_TauntRadius = 4.0f;
    public int m_ExplosionFlatBaseDamage = 10;
    public float m_ExplosionAttackPowerPercent = 250.0f;
    public float m_ExplosionRadius = 3.0f;
    public float m_ChickenDuration = 15.0f;
    public float m_CountDownExplosion = 5.0f;
    public float m_EggFXWaitingTime = 3.0f;
}
