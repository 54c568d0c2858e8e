/*
 * Inspector settings for the unicorn power: flat and percentage damage, hit strength, knock-up
 * strength, unicorn count and speed, and its FX with cast colours.
 */
using UnityEngine;
using BelmeZa;

public class UnicornMightData : PowerData 
{
	[Header("Damage Settings")]
    // Damage
	public int m_FlatDamage;
    public float m_AttackPercent;
    public EHitStrength m_HitStrength;

    // Knockup
    public float m_KnockupStrength;

    [Header("Fabulous Settings")]
    // Power
    public int m_NumOfUnicorns;
    public float m_UnicornMoveSpeed;

    [Header("\n\n")]
    // FX
    public RData m_UnicornsFX;
    public RData m_CastFX;
    public RData m_UnicornHitFX;
    public RData m_ImpactFX;
    public FXColor[] m_CastFXColours;
}
