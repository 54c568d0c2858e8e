/*
 * Tuning values for the boomstick power: a flat and percent melee damage bonus, a cone blast on
 * the final attack, stick visuals per knight and Lance collider overrides. The constructor sets
 * the defaults.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class BoomstickData : PowerData
{
    /// <summary>
    /// Indexed by knight type in BoomstickPower.SwitchWeapon: 0 for Clay and Macy, 1 for Aaron, 2
    /// for Axl, 3 for Lance.
    /// </summary>
    public RData[] m_SticksFX;
    public RData m_AuraFX;

    public RData m_HitFX;

    public int m_FlatBonusDamage;
    public float m_BonusAttackPoer;

    public RData m_ShotGunFX;

    public int m_FlatShotgunDamage;
    public float m_ShotgunAttackPower;
    public float m_ConeDepth;
    public float m_ConeWidth;

    public RData m_BOOMTextFX;

    public int m_AaronAttacksBeforeBoom;

    public List<FXColor> m_AuraColors;

    [Tooltip("Lance Specific")]
    public float m_HitCollisionLength;

    public float m_CanAttackSphereRadius;

    public BoomstickData()
    {
        this.m_ConeDepth = 6f;
        this.m_ConeWidth = 3f;
        this.m_FlatBonusDamage = 25;
        this.m_BonusAttackPoer = 0.5f;
        this.m_FlatShotgunDamage = 25;
        this.m_ShotgunAttackPower = 0.5f;
        this.m_AaronAttacksBeforeBoom = 3;
        this.m_AuraColors = new List<FXColor>();
        this.m_HitCollisionLength = 2f;
        this.m_CanAttackSphereRadius = 4.5f;
    }
}
