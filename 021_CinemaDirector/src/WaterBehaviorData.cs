/*
 * Inspector-tuned values for the water behaviour: FX assets, the wave sound, slow strength and
 * length, and wave timing.
 */
using UnityEngine;

public class WaterBehaviorData : BehaviorPhaseData
{
    public BelmeZa.RData m_TsunamiFX;
    public BelmeZa.RData m_SplashFX;
    public BelmeZa.RData m_SlowFX;
    public string m_WaveSFX = "BehaviorWaveAppear_SFX";

    public float m_SlowDuration = 10;
    public float m_SlowRatio = 10;
    
    public float m_WaveDuration = 1.3f;
    public float m_WaveCollapseTime = 0.5f;
    /// <summary>
    /// Seconds waited after ActivateEffects before the tsunami appears.
    /// </summary>
    public float m_WaveStartDelay = 1f;
}
