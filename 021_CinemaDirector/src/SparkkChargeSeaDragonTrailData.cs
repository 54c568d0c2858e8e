/*
 * Serialized settings for the trail: FX and collider resources, wave settings, drop spacing and
 * the optional slow.
 */
using BelmeZa;
using System;

[Serializable]
public class SparkkChargeSeaDragonTrailData
{
    public LayerMaskConstants m_TargetLayer;
    public RData m_TrailFXRData;
    public RData m_TrailColliderRData;
    public RData m_SeaDragonWaveRData;
    public SparkkChargeSeaDragonWaveData m_SeaDragonWaveData;
    public float m_DistanceBetweenDrops = 2.5f;
    public bool m_UseSlow = true;
    public float m_SeaDragonSlowMultiplier = -0.2f;
}
