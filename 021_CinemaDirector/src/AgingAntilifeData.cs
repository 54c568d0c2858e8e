/*
 * Holds the tunable values of the Aging Antilife power as serialized fields. Header attributes
 * group them in the Unity inspector into VFX, boss damage ratio, knight, enemy and sound sections.
 * The numbers and clip names written here are only the inspector defaults.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class AgingAntilifeData : PowerData
{
    [Header("VFX")]
    public RData m_AuraFx;
    public List<FXColor> m_AuraFxColorList;

    public RData m_ZoneFx;
    public List<FXColor> m_ZoneFxColorList;
    public RData m_AreaEffectFx;

    public RData m_EffectFx;
    public RData m_HealParticle;
    public float m_ZoneRadius = 8.0f;
    public float m_ZoneFxDelay = 2.0f;

    public float m_ParticleRotationDuration = 0.75f;
    public float m_ParticlePositionDuration = 0.5f;

    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;

    [Header("Knight Data")]
    public float m_KnightDamageRatio = 0.08f;
    public float m_KnightDamageTick = 1.0f;
    public float m_KnightHealRatio = 0.10f;

    [Header("Enemy Data")]
    public float m_EnemyDamageRatio = 0.08f;
    public float m_EnemyDamageTick = 1.0f;

    [Header("SFX")]
    public string m_AppearSfx = "AgingAntilifeAppear";
    public string m_LoopSfx = "AgingAntilifeLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_IconSfx = "AgingAntilifeIcon";
}
