/*
 * Holds the tuning data for FistConjuration: appear sound key, casting FX with its colors,
 * activation FX with the wait before the explosion FX, and the drag parameters copied into each
 * pull effect.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
public class FistConjurationData : ConjurationPhaseData
{
    [Header("Sfx")]
    public string m_AppearSfx = "FistConjurationAppear";

    [Header("Vfx")]
    public RData m_CastingFx;
    public float m_ActivateFxWait = 0.4f;
    public RData m_ActivateFx;
    public RData m_ExplosionFx;
    public List<FXColor> m_CastingFxColorList;

    public DraggedBehavior.Params m_DragParameters;
}
