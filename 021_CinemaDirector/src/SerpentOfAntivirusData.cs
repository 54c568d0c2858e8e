/*
 * Tuning values for the serpent heal: heal duration, the delay before the zone's collider turns
 * on, heal percentage and frequency, and the FX to play.
 */
using BelmeZa;
using System.Collections.Generic;

public class SerpentOfAntivirusData : PowerData
{
    public float m_HealDuration = 10.0f;
    public float m_ActivateDuration = 1.6f;
    public float m_HealPercentage = 0.04f;

    public RData m_ActivateFX;
    public List<FXColor> m_ActivateFXColor;
    public RData m_AOE_FX;
    public RData m_HealFX;
    public RData m_SerpentStaffFX;
    public float m_HealFrequence = 1.0f;
}
