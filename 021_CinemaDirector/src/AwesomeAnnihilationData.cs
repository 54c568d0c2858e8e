/*
 * AwesomeAnnihilationPower tuning: explosion damage, radius and period, aura colors, and the ratio
 * that scales attack power when a non-knight casts it.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class AwesomeAnnihilationData : PowerData
{
    public RData m_AuraFX;
    public RData m_ExplosionFX;

    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;

    [Header("")]
    public int   m_FlatDamage    = 50;
    public float m_AttackPower  = 5;
    public float m_ExplosionRange   = 8;
    public float m_ExplosionCD  = 2;

    
    public List<FXColor> m_PowerColors = new List<FXColor>();
}
