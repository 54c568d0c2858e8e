/*
 * Settings for Incinerate fireballs; m_Caster is hidden from the inspector and becomes the
 * attacker in each fireball's HitData.
 */
using BelmeZa;
using UnityEngine;

public class IncinerateData : PowerData
{
    [HideInInspector]
    public CharacterController m_Caster;

    public RData m_fireball;
    public RData m_impactFX;
    public int m_FlatBaseDamage = 10;
    public float m_AttackPowerPercent = 35.0f;
    public int m_FireBallCount = 6;

    public float m_FireballImpactRadius = 2;
	public float m_RainDiameter = 5;
}
