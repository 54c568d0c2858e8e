/*
 * Settings for the bandage power: damage, heal share, speed, range, lifetime, number of circle
 * slices searched for targets, tick rate and effects.
 */
using BelmeZa;
using UnityEngine;

public class DrainingScarfData : PowerData
{
    public int m_FlatBaseDmg = 75;
    public float m_PowerAttackPercent = 0.75f;
    public float m_BandagesSpeed = 3;
    public float m_Range = 10;
    public float m_BandagesDuration = 10;
    public int m_CircleSetions = 6;
    public float m_DmgTickFrequency = 1;
    public float m_HealPercent = 0.33f;

    public RData m_AtcivationFX;

    public RData m_GenericCastingFX;

    public RData m_HealingFX;
    
    public RData m_BandageFX;
}
