/*
 * Inspector data for the bracer power. It holds references for the cast, weapon, bracer and impact
 * effects, a colour list, knockback strength, a flat damage value and a percent increase. It also
 * keeps sound names that stay serialized but hidden from the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class BracerOfStrengthData : PowerData
{
    public RData m_CastFX;
    public List<RData> m_WeaponFX = new List<RData>();
    public List<FXColor> mFXColours = new List<FXColor>();
    public RData m_BracerFX;
    public RData m_ImpactFX;

    [Header("Power Behavior")]
    public float m_KnockbackStrength;
    public int m_FlatBaseDamage;
    public float m_APIncreasePercent;

    /// <summary>
    /// Hidden fields are still serialized, so a value stored in an existing asset takes precedence
    /// over this default.
    /// </summary>
    [HideInInspector]
    public string m_AppearSFX = "BracerAppear_SFX";
    [HideInInspector]
    public string m_LoopSFX = "BracerLoop_SFX";
    [HideInInspector]
    public string m_HitSFX = "BracerKnockBack_SFX";
}
