using UnityEngine;
using BelmeZa;

/// <summary>
/// Settings of a BurnEffect: DamagePerHit (or m_HitData) every HitFrequency seconds, with its FX and
/// sound.
/// </summary>
public class BurnStatusData : StatusEffectData
{
    public int DamagePerHit;
    public HitData m_HitData;
    public EPowerColor m_DamageColor;
    public float HitFrequency;
    public RData BurnFX;
    public string PoolName = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME;
    public Vector3 m_FXRotation;
    public float m_FadeDuration;
    public bool m_WantHitFxParent;
    public bool m_PlaySound;
    public string m_AudioName;
    public AudioObject m_AudioSource;
}
