/*
 * Holds the tuning values for the TripleTrouble weapon: damage and area size, movement and orbit
 * speeds, spawn, attack and end timings, animation speed, and the effects used for the weapon,
 * slash, aura and impact sparks.
 */
using UnityEngine;

using BelmeZa;

public class TripleTroubleData : PowerData
{
  [Header("Damage Settings")]
  public int m_FlatDamage;
  public float m_APPercent;
  public float m_MaxAOEHitRange;
  public float m_ImpactSizeModifier;

  [Header("Weapon 'AI' Settings")]
  public float m_MoveToSpeed;
  public float m_FollowKnightSpeed;
  public float m_OutAnimDuration;
  public float m_WeaponHeightOffset;
  public float m_WeaponPivotOffsetCompensation;
  public float m_WeaponOrbitSpeed;

  [Header("Timing Settings")]
  public float m_SpawnInTiming;
  public float m_AttackInterval;
  public float m_EndAttackDelay;
  public float m_AnimationSpeed;


  [Header("\n\n")]
  public RData m_WeaponFX;
  public RData m_SlashFX;
  public RData m_AuraFX;
  public RData m_ImpactSparksFX;
  public RData m_WeaponAuraFX;
}
