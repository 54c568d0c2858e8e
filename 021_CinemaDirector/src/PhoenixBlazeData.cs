/*
 * Tuning data for the phoenix blaze power: per-knight glow, revive and activation FX, colour
 * arrays, revive health fraction, damage boost, flat damage, glow duration and shrink speed.
 */
using BelmeZa;

using UnityEngine;

public class PhoenixBlazeData : PowerData
{
    public FXColor[] m_InFxColorArray;
    public FXColor[] m_InImpactFxColorArray;

    public RData m_FXAaronSwordGlow;
    public RData m_FXClaySwordGlow;
    public RData m_FXAxlSwordGlow;

    public RData m_FXRevive;
    public RData m_FXActivate;

	public float m_ResurectHealthPerc = 0.3f;
    public float m_DamageBoost = 0.15f;
    public int m_FlatBaseDmg = 25;

    public float m_GlowDuration = 5f;

    public float m_ShrinkSpeed = 3.333f;
}
