/*
 * Tuning data for the paprika bolt power: bolt, impact and casting FX, fire FX by enemy size, burn
 * damage, tick rate and duration, and the pepper's downward impulse.
 */
using System.Collections.Generic;

using BelmeZa;

using UnityEngine;

public class PaprikaBoltData : PowerData
{
    public RData m_BoltFX;
    public RData m_ImpactFX;


    public List<FXColor> m_CastingColours = new List<FXColor>();
    public RData m_CastingFX;
    public RData m_FireFX;
    public RData m_FireLargeFX;

    [Header("Paprika Behaviour")]

    public int m_BurnDamage = 0;
    public float m_BurnAPPercent = 0.0f;
    public float m_BurnHitFrequency = 0.0f;
    public float m_BurnDuration = 0.0f;
    public float m_PepperDropSpeed = 0.0f;
}
