/*
 * Status effect data holding a trail's hit layer, two RData entries and a collider frequency.
 */
using UnityEngine;
using BelmeZa;

public class TrailEffectData : StatusEffectData
{
    public LayerMaskConstants m_HitLayer;
    public RData m_TrailRData;
    public RData m_ColliderRData;
    public float m_DestroyColliderFrequency;

}
