/*
 * Inspector settings for the sword ring behaviour, plus a caster slot that is filled at runtime.
 */
using BelmeZa;
using UnityEngine;

public class SwordBehaviorData : BehaviorPhaseData
{
    /// <summary>
    /// Written by SwordBehavior.InitialisePhase and read by each sword when it builds its
    /// damage-over-time data.
    /// </summary>
    [HideInInspector]
    public CharacterController m_Caster = null;

    public RData m_SwordFX = null;

    public RData m_SwirlFX = null;

    public RData m_HitFX = null;

    /// <summary>
    /// Passed to the sword's damage-over-time data as its hit frequency.
    /// </summary>
    public float m_TickFrequency = 1.0f;

    public int m_NbOfSwords = 4;

    public float m_SpawnRadius = 2.0f;

    public float m_SwordSpeed = 30.0f;

    public float m_ComeBackDelay = 3.0f;

    public float m_ComeBackTime = 6.0f;
}
