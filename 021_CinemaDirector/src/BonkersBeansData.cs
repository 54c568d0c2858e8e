/*
 * Data-only asset for the dropped collectables: how many drop and their distance range, delays,
 * collect distance, the regen and speed they grant with duration and frequency, and SFX linkage
 * names as strings.
 */
using UnityEngine;
using BelmeZa;

/// <summary>
/// Tuning of the Bonkers Beans power.
/// </summary>
public class BonkersBeansData : PowerData
{
    public int m_DropQuantity;
    public float m_MinDistance;
    public float m_MaxDistance;
    public float m_YDistance;
    public RData m_FX_Collectable;
    public Vector3 m_CollectableRotation;
    public float m_MinStateInDelay;
    public float m_MaxStateInDelay;
    public float m_CollectDistance;
    public string m_SFXGroundedLinkage;
    public string m_SFXCollectedLinkage;
    public float m_RegenRatio;
    public float m_EffectDuration;
    public float m_RegenFrequency;
    public float m_SpeedRatio;
    public string m_SFXFallingLinkage;
}
