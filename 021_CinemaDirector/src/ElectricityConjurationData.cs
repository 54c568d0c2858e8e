/*
 * Tuning for the storm cloud: its FX, how long each paralysis lasts, and the tint given to the
 * effect.
 */
using UnityEngine;
using BelmeZa;

public class ElectricityConjurationData : ConjurationPhaseData
{
    public RData m_CloudFX;
    public RData m_LightningFX;
    public float m_StunDuration = 10f;
    public Color m_EffectColor = Color.blue;

    public ElectricityConjurationData()
        : base()
    {
    }
}
