/*
 * Tuning for the anvil power: the three delays are WaitForSeconds waits between landing, explosion
 * and power end, and both hits share m_FlatBaseDamage and m_ExplosionRadius with separate
 * attack-power modifiers.
 */
using UnityEngine;
using BelmeZa;

public class AnvilOfTroubleData : PowerData 
{
    public RData m_ActivateFX;
    public RData m_StrikeFX;

    public float m_AnvilFallDelay = 0.5f;
    public float m_HammerDelay = 1.5f;
    public float m_ExplosionDelay = 4.5f;

    public float m_AnvilGlowSpeed = 3.0f;

    public float m_KnockbackForce = 20.0f;

    public float m_ExplosionRadius = 6.0f;

    public int m_FlatBaseDamage = 100;
    public float m_ExplosionAPModifier = 7.5f;
    public float m_ShockwaveAPModifier = 3.0f;

    public float m_AnvilDropRange = 4.0f;
}
