/*
 * Tuning values for the bulldozer power. The starting points are horizontal screen ratios, and the
 * knock-back height becomes the y of the push direction before it is normalised.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class BulldozerData : PowerData
{
    public CamShake m_CameraShake;

    public RData m_BullDozerFX;

    public RData m_HitFX;

    public RData m_CastingFX;

    public List<FXColor> m_PowerColors = new List<FXColor>();

    public int m_FlatDamage = 100;

    public float m_AttackPower = 7.5f;

    public float m_LeftStartingPoint = 0.2f;

    public float m_RightStartingPoint = 0.8f;

    public float m_KnockBackStrenght = 40f;

    public float m_KnockBackHeight = 1f;

    public float m_ActivateCollisionDelay = 0.45f;
}
