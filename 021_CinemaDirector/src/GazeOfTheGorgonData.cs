/*
 * Holds the tunable settings of the petrifying gaze power: effect, hitzone and material resources,
 * a colour list, timing delays, the hitzone rotation and sound linkage names. The power script
 * reads them after casting and passes several on to each petrified enemy's status data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class GazeOfTheGorgonData : PowerData
{
    public RData m_ShieldActivationFx;
    public RData m_GenericCastingFx;
    public List<FXColor> m_FxColor;
    public RData m_RiseUpCastingFx;
    public RData m_Hitzone;
    public RData m_AuraFx;
    public RData m_ShieldFx;
    public RData m_ImpactFx;
    public RData m_SmallExplodeFx;
    public RData m_LargeExplodeFx;
    public RData m_PetrifiedMaterial;
    /// <summary>
    /// Seconds before the cast animation triggers fire. The shield and hitzone delays then run one
    /// after the other, so by default the hitzone appears 0.95 + 0.75 + 0.2 = 1.9 seconds after the
    /// sequence starts.
    /// </summary>
    public float m_AuraFxDelay = 0.95f;
    public float m_HitFxDuration = 5.0f;
    public float m_ShieldCreationDelay = 0.75f;
    public float m_HitzoneCreationDelay = 0.2f;
    public Vector3 m_HitzoneLocalRotation = new Vector3(90f, 0f, 0f);
    public String m_AuraSfxLinkage = "AuraSfx";
    public String m_ShieldSfxLinkage = "ShieldSfx";
    public String m_PetrifiedInSfxLinkage = "PetrifiedInSfx";
    public String m_PetrifiedOutSfxLinkage = "PetrifiedOutSfx";
}
