/*
 * Insect wave settings: appear sound, wave duration and fade-out, damage radius and effect.
 */
using UnityEngine;

public class InsectBehaviorData : BehaviorPhaseData
{
    public string m_InsectBehaviorAppear_SFX = "InsectBehaviorAppear_SFX";
    public float m_WaveDuration = 3.0f;
    public float m_WaveFadeoutDuration = 1.0f;
    public float m_WaveDamageRadius = 4.0f;
    
    public BelmeZa.RData m_BehaviorFX;
}
