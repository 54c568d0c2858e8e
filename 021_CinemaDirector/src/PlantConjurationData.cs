/*
 * Settings that PlantConjuration reads: sleep duration and its status effect, the spore and glow
 * effects, the colors applied to the glow, and a hidden appear sound name.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class PlantConjurationData : ConjurationPhaseData
{
    public float m_SleepDuration = 10;
    public float m_SporeFadeout = 1;

    public RData m_SleepFX;
    public RData m_SporeFX;
    public RData m_MechGlowFX;
    public List<FXColor> m_FXColors;

    [HideInInspector]
    public string m_AppearSFX = "PlantConjurationAppear_SFX";
}
