/*
 * Inspector settings for the ice rain power. IceRainPower uses m_Frequency as the seconds between
 * shards and m_IceLifeDuration as the delay from spawn to impact.
 */
using BelmeZa;
using UnityEngine;

public class IceRainData : PowerData {
    public RData m_FallingFX;
    public RData m_ImpactFX;
    public RData m_ActivateFX;
    public float m_IceShardHeight = 10;
    public float m_Frequency = 1;
    public float m_IceLifeDuration = 1;
    public float m_RainRadius = 5;
    public float m_IceStrikeRange = 2;
    public float m_FreezeDuration = 1;

    public int m_BaseDamage = 50;
    public float m_DamageAttackPercent = 0.5f;

    public string m_HitSFX = "Hit_SFX";
    public string m_FallingSFX = "Falling_SFX";
}
