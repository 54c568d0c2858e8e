/*
 * Holds the tuning for the crimson bat power. This includes effects, sounds, damage and
 * attack-power values, and the heal ratio and heal-sphere flight time. It also has the seconds
 * between bats, arc height, bat spawn height, wing speeds and the generic casting colors.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class CrimsonBatData : PowerData
{
    [RLink("CrimsonBat_01")]
    public RData m_CrimsonBatFX;

    public string m_AppearSFX;
    public string m_FlySFX;
    public string m_HitSFX;
    public string m_HealSFX;

	[RLink("CrimsonBatCloud_01")]
	public RData m_CastingFX;

    public int m_FlatBaseDamage;
    public float m_AP;

    [RLink("CrimsonBatHealSphere")]
    public RData m_HealSpereFX;

	[RLink("CrimsonBatHealFX_01")]
    public RData m_HealFX;

    public float m_HealRatio;
    public float m_Frequence;
    public float m_HealFlyDuration;
    public float m_BendingParam;
    public float m_BatOffsetY;
    public float m_WingsNormalSpeed;
    public float m_WingsAttackSpeed;

    [RLink("GenericPowerCasting_Particle")]
    public RData m_GenericCastingFX;
    public List< FXColor > m_GenericCasting_Color;
}
