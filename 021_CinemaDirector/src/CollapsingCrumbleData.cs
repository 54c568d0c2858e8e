/*
 * Serialized tuning values read by CollapsingCrumblePower, covering damage, pillar layout and
 * trigger radii, stun lengths, collapse timing, camera shake ranges, sound names and effects.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;


public class CollapsingCrumbleData : PowerData
{
    /// <summary>
    /// Scales the attack power percent when the power is cast by an enemy rather than a knight.
    /// </summary>
    [Header( "Boss Damage Ratio" )]
    public float m_BossDmgRatio                 = 0.5f;

    [Header( "" )]
    public int m_FlatDamage;
    public float m_AttackPower;
    /// <summary>
    /// Seconds between damage ticks while a pillar is collapsing.
    /// </summary>
    public float m_DelayBetweenDamageTick       = 0.75f;
    /// <summary>
    /// Side length of the square whose four corners hold the pillars.
    /// </summary>
    public float m_DistanceBetweenPillars       = 10.0f;
    /// <summary>
    /// An opposing character inside this radius makes a pillar collapse.
    /// </summary>
    public float m_PillarCollapseRadius         = 2.0f;
    /// <summary>
    /// Radius around a collapsed pillar in which characters are hit and stunned.
    /// </summary>
    public float m_CollapseEffectRadius         = 4.0f;
    public float m_EnemyStunDuration            = 3.0f;
    public float m_KnightStunDuration           = 1.5f;
    /// <summary>
    /// Includes m_DelayBeforeDamage, so the damage window is the difference. With the defaults it
    /// is 2 − 1 = 1 s.
    /// </summary>
    public float m_CollapseDuration             = 2.0f;
    public float m_CollapseFadeoutDuration      = 1.0f;
    public float m_DelayBeforeDamage            = 1.0f;
    /// <summary>
    /// A random value is drawn from each range for every camera shake.
    /// </summary>
    public Range m_ShakeDuration;
    public Range m_ShakeIntensity;
    public string m_IconAppear_SFX              = "IconAppear_SFX";
    public string m_PillarAppear_SFX            = "PillarAppear_SFX";
    public string m_PillarCrumble_SFX           = "PillarCrumble_SFX";
    public string m_Laugh_SFX                   = "Laugh_SFX";
    public RData m_PillarFX;
    public RData m_CollapseFX;
    public RData m_ForbiddenAuraFX;
    public List<FXColor> m_ForbiddenAuraFXColors;
}
