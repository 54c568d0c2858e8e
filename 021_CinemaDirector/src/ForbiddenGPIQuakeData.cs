/*
 * Designer tuning read by ForbiddenGPIQuake to build its quake status data.
 */
using UnityEngine;
using BelmeZa;

public class ForbiddenGPIQuakeData : ForbiddenGPIData
{
    public float m_IncreaseSpeed;
    public float m_StunDuration;
    public float m_QuakeFallChanceInterval;
    public RData m_Geyser;
}
