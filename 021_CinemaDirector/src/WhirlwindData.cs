/*
 * Serializable whirlwind settings: flat and attack-ratio damage, hit rate, pull force and radius,
 * sound linkages and effects. The power fills m_Owner at runtime.
 */
using System;
using BelmeZa;

[Serializable]
public class WhirlwindData : PowerData
{
    public int m_FlatDamage = 50;
    public float m_RatioDamage = 1.75f;
    public float m_HitRate = 1.0f;
    public float m_PullForce = 10.0f;
    public float m_PullRadius = 5.5f;
    public string m_SpinningBladeSfxLinkage = "Activate";
    public string m_HammerHitSfxLinkage = "HammerHit";

    public RData m_ActivateFX;
    public RData m_HitFX;

    [UnityEngine.HideInInspector]
    public CharacterController m_Owner;
}
