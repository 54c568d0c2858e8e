/*
 * Titanium sword tuning: FX assets and fade times, spawn distance, damage values, the sword's
 * speed, time and distance limits, whirlwind range, and sound names.
 */
using UnityEngine;
using BelmeZa;
public class TitaniumSwordData : PowerData
{
    public RData m_ExplosionFx = null;
    public RData m_SpinningFx = null;
    public RData m_SwordFx = null;

    public float m_SwordSpawningDistance = 2.5f;
    public float m_ExplosionFxDuration = 2.0f;
    public float m_SpinningFxFade = 1.5f;
    public float m_SwordFxFade = 1.5f;

    public int m_FlatDamage = 50;
    public float m_DamagePercent = 4.0f;
    public float m_SwordSpeed = 25.0f;
    public float m_SwordMaxDuration = 1.25f;
    public float m_SwordMaxDistance = 15.0f;
    public float m_WhirlwindRange = 6.0f;

    public string m_ActivateSfx = "TitaniumSwordActivate";
    public string m_AppearSfx = "TitaniumSwordAppear";
    public string m_HitSfx = "TitaniumSwordHit";
}
