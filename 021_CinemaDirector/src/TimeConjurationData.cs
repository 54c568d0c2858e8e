/*
 * Inspector settings for the time conjuration: hourglass FX and timing, paralysis radius, duration
 * and colour, and sound names.
 */
using BelmeZa;
using UnityEngine;

public class TimeConjurationData : ConjurationPhaseData {

    public RData m_HourGlass_FX = null;

    public float m_HourGlassDuration = 2.5f;

    public float m_HourGlassFadeoutDuration = 1;

    public float m_ImmobilizedRadius = 8.0f;

    public float m_ImmobilizedDuration = 10.0f;

    /// <summary>
    /// Passed as the colour of the paralysis effect data.
    /// </summary>
    public Color m_ImmobilizedEffectColor = Color.blue;

    public string m_ConjurationAppear_SFX = "TimeConjurationAppear_SFX";
    public string m_ConjurationActivate_SFX = "TimeConjurationActivate_SFX";
}
