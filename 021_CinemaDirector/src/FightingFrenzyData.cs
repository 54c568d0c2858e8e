/*
 * Serializable settings for the Fighting Frenzy power: enemy attack bonus, FX references, update
 * interval and FX colours.
 */
using System;
using System.Collections.Generic;
using BelmeZa;

[Serializable]
public class FightingFrenzyData : PowerData
{
    public float m_EnemyAttackBonus = 3f;

    public RData m_CastingFX;
    public RData m_HitFX;
    public RData m_IconFX;
    public RData m_EnemyAuraFX;
    public RData m_EnemyAuraBigFX;

    public float m_UpdateDelay = 0.25f;
    public List<FXColor> m_FXColors = new List<FXColor>();
}
