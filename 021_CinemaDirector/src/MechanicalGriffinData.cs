/*
 * Settings for the mechanical griffin power: impact camera shake, feather and activation effects,
 * damage, stun length and feather drop timing. MechanicalGriffinPower and each feather read these
 * settings.
 */
using BelmeZa;
using UnityEngine;


public class MechanicalGriffinData : PowerData
{
    public CamShake m_ImpactCamShake;
    [Header("\n\n")]

    public RData m_FeatherFX;

    public RData m_ActivateFX;

    // Damage Settings
    [Header("Damage Settings")]
    public int m_BaseDamage = 50;
    public float m_DamageAttackPercent = 2.0f;

    [Header("Stun Settings")]
    public float m_StunDuration = 1.0f;

    // Behavior Settings
    [Header("Behavior Settings")]
    public float m_FeatherLifeDuration = 3.0f;
    public float m_FeatherStrikeRange = 3.0f;
    public float m_StartingHeight = 2.0f;
    public float m_Frequency = 1.5f;

}
