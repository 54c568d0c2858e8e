/*
 * Inspector asset holding a zone's preload lists, sound bank and effect references, plus its
 * burrow settings.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenGPIData : ScriptableObject
{
    [Header("BASE DATA")]
    public System.Collections.Generic.List<PreloadingData> m_ToPreloadBySpawnPoint;
    public System.Collections.Generic.List<PreloadingData> m_ToPreloadByLevel;
    public System.Collections.Generic.List<PreloadingData> m_ToPreloadByForbiddenGPI;
    public RData m_ForbiddenGPISoundBank;
    public RData m_FirstContactFX;
    public RData m_HitFX;
    public RData m_InGPIIdleFX;

    /// <summary>
    /// Y offset from the resting height while burrowed; a negative value sinks the zone.
    /// </summary>
    public float m_BurrowOffsetY = -0.2f;
    public float m_BurrowUpSmokeTime = 1f;
}
