/*
 * Settings for the orbiting confuse power: sound linkage names, a behaviour id, effect resources,
 * the element count, confuse and effect durations, the orbit tick, radius, speed in degrees per
 * second and reset point, and the activation effect's local offset.
 */
using System;
using UnityEngine;
using BelmeZa;

public class GigglingUltraArmorData : PowerData
{
    public String m_HitSFXLinkage = "GigglingUltraArmor_Hit_SFX";
    public String m_RevolutionSFXLinkage = "GigglingUltraArmor_Revolution_SFX";
    [HideInInspector]
    public String m_BehaviorId = "Confused";
    public RData m_ActivateFx;
    public RData m_ElementFx;
    public RData m_ImpactFx;
    public int m_ElementCount = 3;
    public float m_ConfuseDuration = 5f;
    public float m_ActivateFxDuration = 0.5f;
    public float m_ImpactFxDuration = 1.0f;
    [HideInInspector]
    public float m_ElementRevolutionTick = 0.01f;
    public float m_ElementEmiterResetAt = 1.5f;
    public float m_ElementVectorDistance = 2.5f;
    public float m_ElementRotationSpeed = 270.0f;
    public Vector3 m_ActivateFxLocalPos = new Vector3(1.9f, 1.0f, -0.6f);
}
