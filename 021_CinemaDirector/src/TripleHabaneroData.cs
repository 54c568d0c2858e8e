/*
 * Settings for a pepper power: spawn radius, pickup distance, sound names, a list of
 * LevelDefinition entries holding damage, tick delay, damage zone size, breath FX and camera
 * shake, and a mapping from each PepperColor to FX colours.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class TripleHabaneroData : PowerData
{
    public float m_SpawnRadius;
    public float m_PickupDistance;
    public string m_Appear_SFX = "Appear_SFX";
    public string m_Eat_SFX = "Eat_SFX";
    public string m_FireLoop_SFX = "FireLoop_SFX";

    public List<LevelDefinition> m_LevelDefinitions;
    public enum PepperColor
    {
        RED,
        YELLOW,
        GREEN
    }

    [System.Serializable]
    public class LevelDefinition
    {
        public int m_FlatDamage;
        public float m_AttackPower;
        public float m_DelayBetweenDamageTick;
        public float m_DamageZoneWidth;
        public float m_DamageZoneLength;
        public BelmeZa.RData m_BreathFX;
        public CamShake m_CameraShake;
    }

    /// <summary>
    /// Each ColorMapping ties one PepperColor to its FX colours; Serializable lets these nested
    /// entries appear in the inspector's lists.
    /// </summary>
    [System.Serializable]
    public class ColorMapping
    {
        public PepperColor m_PepperColor;
        public List<FXColor> m_FXColors;
    }

    public List<ColorMapping> m_PepperColors;
    public BelmeZa.RData m_PepperFX;
}
