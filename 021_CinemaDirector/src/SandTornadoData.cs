/*
 * Inspector-tuned settings for the sand tornado: its FX, blind length, creation delay, hit rate
 * and damage values.
 */
using UnityEngine;
using BelmeZa;

public class SandTornadoData : AbstractTornadoData
{
    //FX
    public RData m_SandTornadoActivateFX;
    public RData m_SandTornadoImpactFX;

    /// <summary>
    /// Seconds before PowerUtil scaling by power colour.
    /// </summary>
    public float m_BlindDuration = 4.0f;
    public float m_CreateTornadoDelay = 0.5f;
    public float m_HitFrequencey = 1.0f;
    public int m_FlatBaseDamage = 50;
    public float m_DamageAttackPercent = 1.5f;
}
