/*
 * Inspector settings for Seagull Bomb: its FX, direct and damage-over-time damage, attack rates,
 * blind and DoT length, drop area and timing, and sound names.
 */
using System;
using BelmeZa;

[Serializable]
public class SeagullBombData : PowerData
{
    public RData m_AuraFX;
    public RData m_EnemyImpactFX;
    public RData m_ShadowFX;
    public RData m_DroppingFX;
    public RData m_FloorImpactFX;

    public int m_FlatBaseDamage;
    public float m_AP;
    public int m_Dot;
    public float m_APDot;

    public float m_AttackFrequence;
    public float m_DotAttackFrequence;

    public float m_BlindAndDotDuration;

    public float m_BombRange;
    public float m_DroppingRadius;
    public float m_DroppingHeight;
    public float m_DroppingDuration;

    public string m_AppearSFX;
    public string m_FallingSFX;
    public string m_HitSFX;

}
