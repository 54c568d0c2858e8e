/*
 * Inspector settings for Screaming Shatter: aura, icon and effect FX, aura colours, and the delays
 * and lengths of the inhale and scream steps.
 */
using BelmeZa;
using System;
using System.Collections.Generic;

[Serializable]
public class ScreamingShatterData : PowerData
{
    public RData m_AuraFX;
    public List<FXColor> m_AuraColors = new List<FXColor>();
    public RData m_DarkMatterFX;
    public RData m_ScreamingFX;
    public RData m_BrokenSwordFX;
    public RData m_IconFX;

    /// <summary>
    /// Both delays count from UnleashPower, not from each other.
    /// </summary>
    public float m_InhaleDelay = 0.5f;
    public float m_InhaleDuration = 3.0f;
    public float m_ScreamDelay = 1.0f;
    public float m_ScreamDuration = 3.0f;

}
