using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class EvilEvaporateData : PowerData
{
    [Header("Damage Settings")]
    public int m_FlatDamage;
    public float m_APPercent;
    public EHitStrength m_HitStrength;

    [Header("Vape Behaviour")]
    public float m_SpawnHeadDelay;
    /// <summary>
    /// Does not count the 0.3 second fly-up delay.
    /// </summary>
    [Tooltip("Excludes the 0.3 sec delay for when the Spirit 'flies up'")]
    public float m_HeadMoveSpeed;
    public float m_MaxHeadRange;
    [Tooltip("This is to use to make sure the head doesn't try to extend beyond its range")]
    public float m_RandomHeadRange;
    public float m_HitImpactRange;

    public RData m_Aura_FX;
    public RData m_Potion_FX;
    public RData m_Spirit_FX;
    public RData m_Appear_FX;
    public RData m_Zone_FX;
    public RData m_HitFX;

    [Header("Boss Damage Ratio")]
    public float m_BossDmgRatio = 0.5f;//will use the boss's battle type to adjust the fraction of the original damange the player will take (only when the caster is an enemy)

    [Header("Vfx")]
    public List<FXColor> m_FXColours = new List<FXColor>();
    /// <summary>
    /// Radius used both for the zone visual and for picking enemy targets.
    /// </summary>
    public float m_ZoneFxRadius = 7f;
}
