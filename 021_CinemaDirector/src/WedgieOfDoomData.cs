/*
 * Tuning for the wedgie power: FX references, per-tick damage and attack power, effect duration
 * and tick rate, boxer and wedgie delays, lift duration and height, and hit colours.
 */
using UnityEngine;

using BelmeZa;

using System.Collections.Generic;

public class WedgieOfDoomData : PowerData
{
    public RData m_BoxerFX;
    public RData m_WedgieFX;
    public RData m_DustFX;

    public RData m_HitFX;

    public int m_FlatBaseDmg = 25;
    public float m_AttackPower = 1f;
    public float m_EffectDuration = 7f;

    public float m_TickFrequency = 1f;

    public float m_WedgieDelay = 2f;
    public float m_BoxerDelay = 3f;

    public float m_LiftDuration = 0.2f;
    public float m_LiftHeight = 1f;

    public List<FXColor> m_HitColors = new List<FXColor>();
}
