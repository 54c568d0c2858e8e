/*
 * Inspector settings for SpeedBehavior: loop and hit sounds, charge and wave FX with per-wave
 * arrays, camera shake, and impact FX with its color and duration.
 */
using UnityEngine;

public class SpeedBehaviorData : BehaviorPhaseData
{
    // SFX
    public string m_LoopSfx = "SpeedBehaviorLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    public string m_HitSfx = "SpeedBehaviorHit";

    // Wave data
    public BelmeZa.RData m_ChargeFx;
    public BelmeZa.RData m_WaveFx;
    /// <summary>
    /// Every per-wave array below is indexed from 0 to m_WaveMaxCount - 1 and needs at least that
    /// many entries.
    /// </summary>
    public int m_WaveMaxCount = 3;
    public float[] m_WaveRadiusArray = null;
    public float[] m_WaveDamageRatioArray = null;
    public float[] m_WaveDelayArray = null;
    public float[] m_WaveStartSizeArray = null;
    public float[] m_WaveStartSpeedArray = null;
    public AnimationCurve m_WaveFxAnimationCurve = null;
    public float m_WaveFxDuration = 1.5f;
    public float m_WaveTweenDuration = 0.9f;
    /// <summary>
    /// This height is used only when the caster's visual is at or below y = 0.
    /// </summary>
    public float m_WaveFxDefaultY = 0.05f;
    public CamShake m_CamShake = null;

    // Impact FX
    public BelmeZa.RData m_ImpactFx;
    public FXColor[] m_ImpactFxColor = null;
    public float m_ImpactFxDuration = 2.0f;
}
