/*
 * Settings for ExplosionEffect: interval, range, hit data, aura and glow effects, loop and
 * explosion sounds.
 */
using UnityEngine;
using BelmeZa;

public class ExplosionEffectData : StatusEffectData
{
    public float m_ExplosionDelay;
    public float m_ExplosionRange;

    public HitData m_HitData;
    public RData m_AuraFX;
    public RData m_GlowFX;

    public string m_LoopSFX;
    public string m_ExplodeSFX;
}
