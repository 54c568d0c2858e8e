/*
 * Tuning for CandyFlossPower: the base damage and attack power that are spread over the chomps,
 * the wait before eating, the starting cone scale, the fraction of damage healed, the floss
 * projectile speed, and the effects it spawns.
 */
using UnityEngine;
using BelmeZa;

public class CandyFlossData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamageBase                 = 0;
    public float m_APPPercentBase               = 0;

    [Header("Sweet Settings")]
    public float m_DelayToEat                   = 0f;
    /// <summary>
    /// Used as the uniform starting localScale of the cone's candy child.
    /// </summary>
    public float m_StartFlossPercent            = 0f;
    /// <summary>
    /// Multiplied by the per-chomp damage and truncated to give the caster's heal per chomp.
    /// </summary>
    public float m_HealPercentFromDamage        = 0f;
    public float m_ProjectileMoveSpeed          = 0f;

    public RData m_HealBallFX                   = null;
    public RData m_EnemyCotonFX                 = null;
    public RData m_CandyConeFX                  = null;
    public RData m_ImpactFX                     = null;
}
