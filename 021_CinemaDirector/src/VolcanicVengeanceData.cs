/*
 * Holds a power's tuning data as public fields that Unity serializes and shows in the inspector:
 * effect references, colors, damage and boss-damage values, fireball timing and ranges, projectile
 * placement, and sound names.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class VolcanicVengeanceData : PowerData
{
    public RData m_GenericAuraFX = null;
    public RData m_GenericZoneFX = null;
    public RData m_ActivateFX = null;
    public RData m_ImpactFX = null;
    public RData m_ProjectileFX = null;
    public List<FXColor> Colors;
    public int m_FlatBaseDamage = 0;
    public float m_AP = 0.0f;
    /// <summary>
    /// The Header attribute only adds an inspector label above the next field and has no effect on
    /// its value.
    /// </summary>
    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;
    public float m_CoolDownFireBall = 0.0f;
    public float m_StunDuration = 0.0f;
    public float m_FireBallMaxRange = 0.0f;
    public float m_FireBallMinRange = 0.0f;
    public float m_FireBallEffectRange = 0.0f;
    public float m_ProjectilOffsetInY = 0.0f;
    public float m_ProjectileAngle = 0.0f;
    public string m_LoopSFX;
    public string m_AppearSFX;
    public string m_FireSFX;
    public string m_HitSFX;
    public string m_LaughSFX;
}
