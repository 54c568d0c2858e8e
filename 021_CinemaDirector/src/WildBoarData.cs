/*
 * Serializable wild boar settings: base damage, speed, attack and critical multipliers, left and
 * right hit and projectile effects, weapon trail color and sound fade time.
 */
using System;
using BelmeZa;
using UnityEngine;
[Serializable]
public class WildBoarData : PowerData
{
    public int m_FlatBaseDamage;
    public float m_SpeedMultiplier;
    public float m_AttackDamageMultiplier;
    public float m_CriticalDamageMultiplier;
    public RData m_ActivationFX;
    public RData m_LeftHitFX;
    public RData m_RightHitFX;
    public RData m_RightProjectiletFX;
    public RData m_LefttProjectiletFX;
    public Color m_WeaponFXColor = Color.white;
    public float m_SoundFadeTime = 1f;
}
