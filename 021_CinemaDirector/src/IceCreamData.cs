/*
 * Inspector tuning for the ice cream power. The freeze chance is compared against a roll between 0
 * and 1, so it is a fraction. The Lance fields resize that knight's hit and can-attack colliders.
 * m_CastColours tints the casting effect.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class IceCreamData : PowerData
{
    [Header("Freeze Settings")]
    public float m_FreezeChancePercent;
    public float m_FreezeDuration;

    [Header("Damage Increase Settings")]
    public float m_DamageIncreasePercent;

    [Header("Lance Specific Settings")]
    public float m_HitCollisionLength;
    public float m_CanAttackSphereRadius;
    public RData m_CastingFX;
    public RData m_ProjectileFX;
    public RData m_WeaponFX;
    public RData m_FreezeFX;
    public RData m_FreezeImpactFX;

    [Header(" \n\n  ")]
    public List<FXColor> m_CastColours = new List<FXColor>();
}
