/*
 * Serialized tuning for the light behavior phase: effect references, sound names, beam count,
 * spiral reach and sweep angle, and timings for the fire and shoot-down effects.
 */
using BelmeZa;
using UnityEngine.Serialization;

public class LightBehaviorData : BehaviorPhaseData
{
    public RData m_FireFx = null;
    public RData m_BigFireFx = null;
    public RData m_ShootDownFx = null;
    public RData m_ShootUpFx = null;
    public string m_AppearSfx = "LightBehaviorAppear";
    public string m_HitSfx = "LightBehaviorHit";
    public int m_BeamCount = 6;
    public float m_RevolutionMaxDistance = 10f;
    public float m_RevolutionAngle = -360f;
    public float m_FireFxDuration = 2f;
    public float m_FireFxFadeDuration = 1f;
    public float m_ShootDownFxWaitDuration = 0.6f;
    public float m_ShootDownFxFadeDuration = 3f;
}
