/*
 * Inspector settings for the protection conjuration: casting and activation effects with the
 * casting colours, the confusion effect, the sound name, and knock-back range, strength and
 * confusion duration.
 */
using UnityEngine;
using BelmeZa;

public class ProtectionConjurationData : ConjurationPhaseData
{
    [Header("FX")]
    public RData m_CastingFx;
    public System.Collections.Generic.List<FXColor> m_CastingFxColorList;
    public RData m_ActivateFx;

    [Header("Effect")]
    public RData m_ConfuseFx;

    [Header("SFX Linkage")]
    public string m_AppearSfx = "ProtectionConjurationAppear";

    public float m_ActivateFxRange = 7;
    public float m_ActivateFxKnockBack = 4;
    public float m_ConfuseDuration = 10;
}
