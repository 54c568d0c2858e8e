/*
 * Tuning values for the shadow snail beam: flat damage and attack-power ratio, slow and
 * vulnerability strength and duration, the chain delay, the three hitzone timings, the hitzone's
 * start and end scale, FX references and sound names.
 */
using BelmeZa;
using UnityEngine;

public class ShadowSnailData : PowerData
{
    public int m_FlatDamage = 100;
    public float m_RatioDamage = 3.75f;
    /// <summary>
    /// This value is negative and is passed unchanged as the slow's speed multiplier.
    /// </summary>
    public float m_SlowEffectRatio = -0.15f;
    public float m_SlowEffectDuration = 5.0f;
    public float m_VulnerabilityEffectRatio = 0.15f;
    public float m_VulnerabilityEffectDuration = 5.0f;
    public float m_ConfusedEffectDuration = 5.0f;
    public float m_ChainDelay = 1.5f;
    public float m_ChainRange = 3.0f;
    /// <summary>
    /// These are the wait before the beam grows, the time it takes to grow, and the time it stays
    /// at full length before detection ends.
    /// </summary>
    public float m_HitzoneDelay = 0.26f;
    public float m_HitzoneScaleDuration = 0.33f;
    public float m_HitzoneIdleDuration = 0.55f;
    public float m_ActivateFxDuration = 3.39f;
    public float m_ImpactFxDuration = 2f;
    /// <summary>
    /// During the scale-up the hitzone's z scale is lerped from 4 to 25, stretching it along its
    /// forward axis.
    /// </summary>
    public Vector3 m_DefaultScaleHitzone = new Vector3(1.0f, 1.0f, 4.0f);
    public Vector3 m_MaxScaleHitzone = new Vector3(1.0f, 1.0f, 25.0f);

    public RData m_ActivateFx;
    public RData m_ImpactFx;
    public RData m_TrailFx;
    public RData m_VulnerabilityFx;

    //SFX
    public string m_AppearSfxLinkage = "ShadowSnail_Appear";
    public string m_BeamSfxLinkage = "ShadowSnail_Beam";
    public string m_HitSfxLinkage = "ShadowSnail_Hit";
}
