/*
 * Inspector-edited settings for the bird conjuration: activation FX, two sound names, fear
 * duration and flee trail colours.
 */
using System.Collections.Generic;
using UnityEngine;

public class BirdConjurationData : ConjurationPhaseData
{
    public BelmeZa.RData m_ActivateFX;
    public string m_ShriekingSFX;
    public float m_FearDuration;
    public List<FXColor> m_FXColors;
    public string m_CrySFX;
}
