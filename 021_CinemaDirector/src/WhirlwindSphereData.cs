/*
 * Holds serializable settings for a whirlwind sphere: damage, hit rate, pull radius and force, hit
 * effect; the remaining fields are hidden from the Inspector.
 */
using BelmeZa;
using System;
using UnityEngine;

[Serializable]
public struct WhirlwindSphereData
{
    public int m_FlatDamage;
    public float m_RatioDamage;
    public float m_HitRate;
    public float m_PullRadius;
    public float m_PullForce;
    public RData m_HitFX;

    [HideInInspector]
    public float Duration;
    [HideInInspector]
    public string m_HammerHitSfxLinkage;
    [HideInInspector]
    public CharacterController m_Owner;
    [HideInInspector]
    public GenericPowerData GenericData;
}
