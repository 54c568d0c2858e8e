/*
 * Inspector settings for SpeedConjuration: speed and charging FX, charge color, confuse duration
 * and FX, and appear sound.
 */
using UnityEngine;

public class SpeedConjurationData : ConjurationPhaseData
{
    // Speed fx
    public BelmeZa.RData m_SpeedFx;

    // Charging Fx
    public BelmeZa.RData m_ChargingFx;
    public FXColor[] m_ChargingFxColor = null;

    // Effect
    public float m_EffectDuration = 10.0f;
    public BelmeZa.RData m_BlindConfuseFx;

    // Sfx
    public string m_AppearSfx = "SpeedConjurationAppear";
}
