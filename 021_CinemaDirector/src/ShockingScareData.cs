/*
 * Settings for the scare power, with one set of damage, timing and fear values each for a knight
 * caster and a boss caster, plus zone, zap, FX and sound settings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BelmeZa;

public class ShockingScareData : PowerData
{
    /// <summary>
    /// Serializable, so Unity stores and shows the nested settings in the knight and boss fields in
    /// the inspector.
    /// </summary>
    [Serializable]
    public class CasterParameters
    { 
        public int m_FlatDamage;
        public float m_AttackPower;

        public float m_DelayBeforeZoneAppear = 3f;
        public float m_DelayBeforeZap = 0.5f;

        /// <summary>
        /// How long an affected enemy stays feared, and how far it flees, with these defaults
        /// unless edited.
        /// </summary>
        public float m_FearDuration = 6f;
        public float m_FearFleeDistance = 10f;
    }

    public CasterParameters m_KnightParameters;
    public CasterParameters m_BossParameters;

    public float m_ZoneRadius;

    public float m_ZapDuration;
    public CamShake m_ShakeOnZap;

    public RData m_ForbiddenAuraFX;
    public RData m_ForbiddenZoneFX;
    public List<FXColor> m_ForbiddenFXColors;

    public RData m_IconFX;

    public RData m_LightningBurstFX;

    public RData m_FearFX;

    public string m_Appear_SFX = "Appear_SFX";
    public string m_Loop_SFX = "Loop_SFX";
    public string m_Scare_SFX = "Scare_SFX";
}
