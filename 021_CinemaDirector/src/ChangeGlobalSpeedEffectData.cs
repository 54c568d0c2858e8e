using UnityEngine;
using BelmeZa;

/// <summary>
/// Settings of a ChangeGlobalSpeedEffect: the global speed added (negative slows), its slow FX placed
/// on the holder and the icon shown.
/// </summary>
public class ChangeGlobalSpeedEffectData : StatusEffectData
{
    public float m_SpeedMultiplier;
    public RData m_SlowFX;
    public Vector3 m_SlowFXLocalPosition;
    public Vector3 m_SlowFXLocalEulerAngle;
    public EFX m_Icon = EFX.NONE;
}
