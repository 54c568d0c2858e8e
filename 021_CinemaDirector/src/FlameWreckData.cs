/*
 * Tuning for FlameWreckPower: one weapon effect per knight type, shared effects, and a flat plus
 * attack-percent damage bonus.
 */
using BelmeZa;
using UnityEngine;

public class FlameWreckData : PowerData
{
    public RData m_AaronWeapFX;
    public RData m_LanceWeapFX;
    public RData m_ClayWeapFX;
    public RData m_MacyWeapFX;
    public RData m_AxelWeapFX;
    public RData m_ImpactFX;
    public RData m_AuraFX;
    public RData m_HammerFX;
    public RData m_FireBallFX;

    public int m_FlatDamage = 25;
    public float m_AttackPowerPercent = 0.5f;
}
