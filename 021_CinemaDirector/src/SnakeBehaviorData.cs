/*
 * Tuning values read by SnakeBehavior and passed on to each SnakeBehaviorElement. They cover the
 * zone radius, the projectile count per ring, the poison payload (m_DOTThick becomes its hit
 * frequency) and the projectile motion, whose oscillation limit the inspector caps at 45 degrees.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class SnakeBehaviorData : BehaviorPhaseData
{
    public float m_AOEFxRadius = 9f;
    public Color m_AttackColor = Color.yellow;
    public float m_ExplosionFxDuration = 2f;
    public int m_ProjectileCount = 5;
    public Color m_DOTColor = Color.yellow;
	public float m_DOTThick = 1f;
    [Header("SFX")]
	public string m_AppearSfx = "SnakeBehaviorAppear";
    [Header("VFX")]
    public RData m_AuraFx;
    public List<FXColor> m_AuraFxColorList;
    public RData m_AOEFx;
    public RData m_ExplosionFx;
    public List<FXColor> m_ExplosionFxColorList;
	public RData m_HitFx;
	public List<FXColor> m_HitFxColorList;
    public RData m_ProjectileFx;
    [Header("Damage Over Time Data")]
    public int m_DOTFlatDamage = 500;
    public float m_DOTDamagePercent = 1f;
    [Header("Projectile Moving Data")]
    public float m_ProjectileSpeed = 10f;
    public float m_ProjectileMaxDistance = 3f;
    [Range(0f, 45f)]
    public float m_ProjectileMaxAngleOscillation = 20f;
    public float m_ProjectileAngleOscillationIncrementation = 45f;
    
}
