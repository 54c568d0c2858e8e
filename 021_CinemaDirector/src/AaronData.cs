using UnityEngine;
using BelmeZa;

/// <summary>
/// Aaron's arrows: the projectile shot on each attack and its speed.
/// </summary>
public class AaronData : KnightData
{
    [Header("Aaron Arrow")]
    public RData m_ArrowFX;
    public float m_ArrowSpeedInMeterPerSecond = 20f;
}
