/*
 * Inspector-edited settings for the squirebot conjuration: dupe params, FX references and colours,
 * timings, confusion length and sound names.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SquirebotConjurationData : ConjurationPhaseData
{
    public SquirebotDupe.Params m_SquirebotParams;
    public RData m_MechCastingFX;
    public List<FXColor> m_MechCastingColors;
    public RData m_SummonFX;
    public RData m_SquireFX;
    /// <summary>
    /// Drives both the wait before the bots are dismissed and, with the fadeout, each bot FX's
    /// lifetime.
    /// </summary>
    public float m_MechCastingDuration = 4f;
    public float m_MechCastingFadeoutDuration = 1f;
    public float m_SummonDuration = 1f;
    public float m_SummonFadeoutDuration = 1f;
    /// <summary>
    /// Passed to ConfusedBehaviour as the first crowd-control argument.
    /// </summary>
    public float m_ConfusionDuration = 10f;
    public float m_DelayBetweenSplits = 1f;
    public string m_ConjurationAppear_SFX = "SquireBotConjurationAppear_SFX";
    public string m_SquirebotFootsteps_SFX = "SquireBotConjurationFootsteps_SFX";
}
