/*
 * Tuning for the honey-bees power: effect references and impact colours, sound names, flat damage
 * and attack-power factor, slow amount and duration, time between volleys, bee flight time, area
 * radius and height step between bees.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class HoneyBeesData : PowerData
{
    public RData m_ActivateFX;
    public RData m_BeeFX;
    public RData m_BurstFX;
    public RData KnightsImpactFX;
    public List<FXColor> m_FXColors;

    public string m_Appear_SFX;
    public string m_BeesAppear_SFX;
    public string m_Hit_SFX;

    public int m_FlatBaseDamage = 25;

    public float m_AP = 1.25f;
    public float m_SlowDown = -0.25f;
    public float m_SlowDownDuration = 4;
    public float m_AttackFrequence = 0.5f;
    public float m_FlyDuration = 0.8f;
    public float m_AOE = 3.0f;

    public float m_UpOffset = 2.0f;
}
