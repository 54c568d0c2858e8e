using System;
using UnityEngine;
using BelmeZa;

/// <summary>
/// Settings of a DamageOverTimeEffect: one hit every HitFrequency seconds, either the given hit or a
/// percent of the target's max HP.
/// </summary>
public class DamageOverTimeData : StatusEffectData
{
    public float HitFrequency;
    public HitData m_HitData;
    public bool m_DamageIsPercent;
    public float m_DamagePercent;
    public int m_Stacks;
    public string m_HitSound;
    public RData m_KnightEffectFX;
    public string m_EffectFXPoolName = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME;
    public Transform m_CustomParent;
    public Action<CharacterController, HitData> m_OnHitCallback;
}
