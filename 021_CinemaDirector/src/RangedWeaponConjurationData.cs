/*
 * Inspector settings for the ranged conjuration: quick and final target effects, appear and merge
 * sound names, quick target count and timing, final target delay and durations, and fear duration
 * and radius.
 */
using UnityEngine;
using BelmeZa;

public class RangedWeaponConjurationData : ConjurationPhaseData
{
    public RData m_QuickTargetFX;
    public RData m_FinalTargetFX;
    public string m_ConjurationAppear_SFX = "RangedConjurationAppear_SFX";
    public string m_ConjurationMerge_SFX = "RangedConjurationMerge_SFX";

    public float m_DelayBetweenQuickTarget = 0.25f;
    /// <summary>
    /// Number of passes in QuickTargetSequence, each of which marks one target and refreshes the
    /// fear zone.
    /// </summary>
    public int m_QuickTargetAmount = 3;

    public float m_QuickTargetDuration = 1.0f;
    public float m_QuickTargetFadeoutDuration = 0.5f;

    public float m_DelayBeforeFinalTarget = 1.0f;

    public float m_FinalTargetDuration = 1.5f;
    public float m_FinalTargetFadeoutDuration = 0.5f;

    public float m_FearDuration = 10f;
    public float m_FearRadius = 10f;
}
