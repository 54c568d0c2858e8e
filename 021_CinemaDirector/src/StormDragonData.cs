/*
 * Tuning data for the storm dragon power: electrocute damage and trail tick rate, orb explosion
 * damage and radius, orb count cap and minimum explosion period, delay between drops, stun
 * duration, and FX for trail, collider, electrocute, explosion, dragon and cast end.
 */
using BelmeZa;
using UnityEngine;

//=========================================================================================
public class StormDragonData : PowerData
{
    public int m_ElectrocuteFlatBaseDamage = 10;
    public float m_ElectrocuteAttackPowerPercent;

    public float m_TrailTickFrequency = 1.0f;

    public BelmeZa.RData m_TrailFX;
    public BelmeZa.RData m_ColliderFX;
    public BelmeZa.RData m_ElectrocuteFX;

    public int m_OrbExplosionFlatBaseDamage = 10;
    public float m_OrbExplosionAttackPowerPercent;
    public float m_OrbExplosionRadius;

    public int m_NbMaxOrbs = 20;
    public float m_ExplosionPeriodDurationMinimum = 2.0f;

    public BelmeZa.RData m_ExplosionFX;
    public BelmeZa.RData m_DragonFX;
    public BelmeZa.RData m_CastEndFX;

    public float m_DelayBetweenDrops = 0.9f;

    public float m_StunDuration = 3;
}
