/*
 * Inspector settings for the Massive Fajitas power: fajita count and spawn area, fall, damage and
 * tick rate, heal percentage, taunt range, puddle lifetime, hit colours and FX assets.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class MassiveFajitasData : PowerData
{
    /// <summary>
    /// Public, but hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster = null;

    // Settings exposed from Unity Editor
    public int m_NbOfFajitas = 6;
    public float m_SpawnRadius = 5;
    public int m_FlatBaseDmg = 25;
    public float m_AttackPower = 1;
    public float m_TickFrequency = 1; 
    public float m_HealAmoutPercent = 0.08f;
    public float m_TauntRange = 4;
    public float m_FallSpeed = 3;
    public float m_SpawningHeight = 10;
    public float m_PuddleLifetime = 2;

    public List<FXColor> m_HitColors;

    // Particles Effect
    public RData m_FajitasFX;
    public RData m_PuddleFX;
    public RData m_IdleFX;
    public RData m_HitFX;
}
