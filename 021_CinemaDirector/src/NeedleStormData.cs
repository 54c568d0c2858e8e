/*
 * Holds the needle storm settings: FX references and sound names, the delay before the rain,
 * damage and slow values, hit frequency and the time the storm takes to move to a new target.
 */
using BelmeZa;
using UnityEngine;

public class NeedleStormData : PowerData
{
    public RData m_NeedleStormFX;
    public RData m_NeedlesFX;
    public RData m_CirclesGroundFX;
    public RData m_SlowFX;

    public float m_DelayForRain;
    public float m_NeedlesFXOffset;
    public int m_FlatBaseDamage;
    public float m_AP;
    public float m_RatioSlow;
    public float m_HitFrequency;
    public float m_MoveDuration;
    public string m_LoopSFX;
    public string m_HitSFX;
    public string m_AppearSFX;
}
