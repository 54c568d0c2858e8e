/*
 * Inspector settings for the sound conjuration: activation and sleep effects, sleep effect
 * colours, the appear sound name and the sleep duration.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class SoundConjurationData : ConjurationPhaseData
{
    [Header("Vfx")]
    public RData                        m_ActivateFx;
    public RData                        m_EffectFx;
    public List<FXColor>                m_EffectFxColorList;
    [Header("Sfx")]
    public string                       m_AppearSfx 		= "SoundConjurationAppear";
    [Header("Effect")]
    public float                        m_EffectDuration 	= 10f;
}
