/*
 * Holds the tunable settings for the disintegration power: one damage and timing set for a knight
 * caster and one for a boss, the spirit's motion Params, and the effects and sound names the power
 * plays.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class DreadfulDisintegrationData : PowerData
{
    [System.Serializable]
    public class CasterParameters
    {
        /// <summary>
        /// The power reads m_FlatDamage and m_AttackPower for each damage-over-time hit,
        /// InitialDelay and DelayBetweenHaunt for the haunt schedule, and the other two for the
        /// damage effect.
        /// </summary>
        public int m_FlatDamage;
        public float m_AttackPower;
        public float m_InitialDelay;
        public float m_DelayBetweenDamage;
        public float m_DelayBetweenHaunt;
        public float m_DisintegrationDuration;
    }

    //
    // Public
    //

    public CasterParameters m_KnightParameters;
    public CasterParameters m_BossParameters;

    /// <summary>
    /// This is a class instance, so the power hands this same object to the spirit and writes its
    /// delegates into it.
    /// </summary>
    public DreadfulDisintegrationAI.Params m_Params;

    //
    // Visuals
    //

    public Vector3 m_ZoneScale;

    public RData m_IconFX;
    public RData m_BoneFX;
    public RData m_ZoneFX;
    public RData m_SignFX;
    public RData m_AuraFX;

    public float m_ZoneDuration = 1.0f;
    public string m_Appear_SFX = "Appear_SFX";
    public string m_Loop_SFX = "Loop_SFX";
    public string m_Hit_SFX = "Hit_SFX";

    public List<FXColor> m_ZoneFXColors;
}
