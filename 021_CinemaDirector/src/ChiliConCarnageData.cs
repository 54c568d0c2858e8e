/*
 * Holds the settings for the pepper power: effect and sound keys, base damage and attack-power
 * ratios for a pepper hit and a death explosion, the pepper's hit radius, and the zone radius,
 * with the defaults shown.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class ChiliConCarnageData : PowerData
{
    public RData m_PepperFX;
    public RData m_ExplodeSauceFX;
    public RData m_PepperAuraFX;
    public RData m_KnightAuraFX;
    public List<FXColor> m_AuraFXColor;
    public RData m_RedFlagFX;
    public string m_FallingSFX;
    public string m_LoopSFX;
    public string m_PepperExplosionSFX;
    public string m_DeathExplosionSFX;
    public string m_EatPepperSFX;

    public int m_DeathBaseDamage = 25;
    public float m_DeathAP = 2;

    public int m_PepperBaseDamage = 50;
    public float m_PepperAP = 3;
    public float m_explodeRadius = 2;

    public float m_PepperZoneRadius = 5;
}
