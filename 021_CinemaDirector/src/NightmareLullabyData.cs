/*
 * Holds the tuning for the nightmare zone power: damage values, zone radius, fear timing, effect
 * and sound references, and the share of damage dealt that flows back to the caster as healing.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class NightmareLullabyData : PowerData {
    /*================================================================================================*/
    public int m_FlatDamage;
    public float m_AttackPower;

    public float m_NightmareRadius = 4f;

    public float m_FearDuration = 2f;
    public float m_FearFleeDistance = 6f;

    public FollowParticle.Param m_FollowParticleParams;

    public float m_FollowParticleDuration;

    public float m_AppearDuration = 1f;

    public RData        m_CastingAuraFX,    m_ImpactFX;
    public List<FXColor> m_CastingAuraFXColors, m_ImpactFXColors;

    public RData   m_ActivateFX, m_LoopFX, m_HealParticleFX;

    /// <summary>
    /// This is a fraction of the damage. For example, 0.1 turns a 50-damage hit into a 5-point
    /// heal.
    /// </summary>
    [Range(0, 1)]
    public float m_DamageConvertedIntoHealth = 0.1f;

    public string m_Appear_SFX = "Appear_SFX";
    public string m_Loop_SFX = "Loop_SFX";
}
