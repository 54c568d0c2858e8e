/*
 * Inspector-edited settings for the bird behavior: AoE and dive FX, fade lead time, seconds
 * between dives, AoE radius and sound names.
 */
using UnityEngine;

public class BirdBehaviorData : BehaviorPhaseData
{
    public BelmeZa.RData m_AoeFX;
    public BelmeZa.RData m_DiveFX;
    public float m_AoeFXFade;
    public float m_DiveFrequence = 0.1f;
    public float m_AOERange;
    public string m_LoopSFX;
    public string m_HitSFX;
}
