/*
 * Holds the LuckyBreak power's settings. These are per-knight-type weapon FX with trail colors,
 * the icon, casting, impact, trail and death FX with their color lists, the modifiers handed to
 * the loot effect on enemies, and the sound names with the loop fade-out time.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LuckyBreakData : PowerData
{
    [Header("If you have question about m_FxByKnightArray see JaneDoe;")]
    public FxByKnight[] m_FxByKnightArray;

    /// <summary>
    /// LuckyBreakPower uses the first entry whose m_KnightType matches the caster. Its
    /// m_MeleeWeaponTrailColorArray is copied index by index into the trail, so it needs at least
    /// as many colors as the trail has.
    /// </summary>
    [Serializable]
    public class FxByKnight
    {
        public EKnightType m_KnightType;
        public RData m_Fx;
        public List<FXColor> m_FxColorList;
        public Color[] m_MeleeWeaponTrailColorArray;
    }

    [Header("VFX")]
    public RData m_IconFx;
    public RData m_CastingFx;
    public List<FXColor> m_CastingFxColorList;
    public RData m_ImpactFx;
    public List<FXColor> m_ImpactFxColorList;
    public RData m_TrailFx;
    public RData m_DeathFX;
    /// <summary>
    /// The chance is passed as set directly; the drop rate goes through GetEffect before it reaches
    /// the enemy's modifier.
    /// </summary>
    public float m_MemoryBitChanceModifier = 1.0f;
    public float m_MemoryBitDropRateModifier = 0.5f;

    [Header("SFX")]
    public string m_AppearSfx = "LuckyBreakAppear";
    public string m_LoopSfx = "LuckyBreakLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_HitSfx = "LuckyBreakDropMemoryBits";
}
