/*
 * Tuning values for the battle cry's effects, heal and stun amounts, timings and sound names.
 */
using BelmeZa;
using UnityEngine;

public class BattleCryData : PowerData
{
    [Header("VFX")]
    public RData m_AOEFx;
    public RData m_CrackFx;
    public RData m_HealFx;

    [Header("Logic Data")]
    public float m_HealingRatio=.25f;
    public float m_HealingDelay=.5f;
    public float m_StunDuration = 5f;
    public float m_StunDurationOffset = .5f;
    public float m_StunRange = 6f;
    /// <summary>
    /// With the defaults, the heal lands after 0.5 s and the stun wave 0.8 s later, at about 1.3 s.
    /// </summary>
    public float m_StartWaveDelay=0.8f;

    [Header("SFX")]
    public string m_AppearSfx = "BattleCryAppear";
    public string m_HealSfx = "BattleCryHeal";
    public string m_LoopSfx = "BattleCryLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    
}
