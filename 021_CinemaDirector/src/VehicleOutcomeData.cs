/*
 * Inspector-tuned values for the vehicle outcome: FX assets and colours, hit strength, launch
 * cooldown, explosion radius, vehicle movement and oscillation settings, and sounds.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class VehicleOutcomeData : OutcomePhaseData
{
    #region Attributes

    [Header("VFX")]
    public RData m_ProjectileFx;
    public RData m_AuraFx;
    public List<FXColor> m_AuraFxColorList;
    public RData m_ExplosionFx;
    public List<FXColor> m_ExplosionFxColorList;
    public Color m_AttackColor = Color.yellow;

    /// <summary>
    /// Seconds between launches; see the DURATION_OFFSET check in VehicleOutcome.
    /// </summary>
    public float m_ProjectileCooldown = 3f;
    public float m_ExplosionRadius = 9.0f;

    [Header("Projectile Moving Data")]
    public float m_ProjectileSpeed = 50.0f;
    public float m_ProjectileRadius = 2.5f;
    /// <summary>
    /// Passed to the vehicle as its delay before target detection begins.
    /// </summary>
    [Range(0.01f, 0.99f)]
    public float m_ProjectileWaitDetection = 0.5f;
    /// <summary>
    /// Half-width of the yaw swing in degrees; the vehicle swings between minus and plus this value
    /// around its launch heading.
    /// </summary>
    [Range(0f, 90f)]
    public float m_ProjectileMaxAngleOscillation = 45f;
    /// <summary>
    /// Degrees per second of yaw change while swinging.
    /// </summary>
    public float m_ProjectileAngleOscillationIncrementation = 45f;

    #endregion Attributes

    #region SFX Stuffs
    [Header("SFX")]
    public string m_AppearSfx = "VehicleOutcomeAppear";
    public string m_LoopSfx = "VehicleOutcomeLoop";
    public float m_LoopSfxFadeOut = 0.5f;
    /// <summary>
    /// Lifetime given to each explosion FX.
    /// </summary>
    public float m_ExplosionFxDuration = 2;
    #endregion
}
