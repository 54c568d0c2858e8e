/*
 * Serializable inspector data for The Axe of Merlok: per-axe spawn offsets and orientations, then
 * FX, sound names and damage values for the base axe attack and five numbered steps.
 * AxesSpawnAnimInfos turns its orientation enum into a direction vector.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so Unity can show and save the entries of m_AxesOffsets in the inspector.
/// </summary>
[System.Serializable]
public struct AxesSpawnAnimInfos
{
    public Vector3 centerOffset;
    public AxeSpawnOrientation originatesFrom;

    /// <summary>
    /// Converts the enum into a vector3 orientation.
    /// </summary>
    public Vector3 OrientationAsVector3
    {
        get
        {
            // LEFT maps to Vector3.zero, the same as the fallback return, so LEFT and any value
            // not listed give identical results; RIGHT maps to back, BACK to right and FRONT to
            // left.
            switch(originatesFrom)
            {
                case AxeSpawnOrientation.LEFT:
                    return Vector3.zero;
                case AxeSpawnOrientation.RIGHT:
                    return Vector3.back;
                case AxeSpawnOrientation.BACK:
                    return Vector3.right;
                case AxeSpawnOrientation.FRONT:
                    return Vector3.left;
            }
            return Vector3.zero;
        }
    }
}

public class TheAxeOfMerlokData : MerlokPowerData
{
    [Header("Merlok Power Settings")]
    public RData m_MerlokFX;
    public RData m_AxeAppearFX;
    public RData m_AxeFX;
    public RData m_ActivationFX;
    public RData m_ImpactFX;
    public RData m_DisappearFX;
    [Tooltip("This also determines the number of Axes to spawn, they will be processed from top to bottom in animation order")]
    public List<AxesSpawnAnimInfos> m_AxesOffsets;

    /// <summary>
    /// Initializers only give the values a new asset starts with; values saved in the inspector
    /// replace them.
    /// </summary>
    public float m_TimeBeforeAxesLandAfterSummon = 0.33f;
    public float m_AxesDissolveTime = 0.22f;
    public float m_DelayBetweenAxes = 0.5f;
    /// <summary>
    /// Sound names are plain strings, so a misspelled one is not caught by the compiler.
    /// </summary>
    public string m_CastSFX = "TheAxeOfMerlokAppear_SFX";

    [Header("Passive Effect Settings")]
    public float m_DamageBonusPercent = 0.15f;

    [Header("Base Power Attack Settings")]
    public int m_AxeBaseDamage = 25;
    public float m_AxeAPRatio = 1.25f;
    public float m_AxeRadius = 4;
    public string m_AxeThrowSfx = "TheAxeOfMerlokAxeSpinLoop_SFX";
    /// <summary>
    /// Holds the same sound name as m_SpikeGroundHitSfx.
    /// </summary>
    public string m_AxeCrashSfx = "GroundHit_SFX";
    public string m_DragonSfx = "LavaDragonFireWave_SFX";

    [Header("Step 1: Lava Dragon")]
    public float m_DragonDuration;
    public int m_DragonFlatDamage;
    public float m_DragonAPRatio;
    public float m_DragonRadius;
    public RData m_DragonPulseFx;

    [Header("Step 2: Backlash Lightning")]
    public float m_LightningDuration = 3;
    /// <summary>
    /// This field and the two lightning AP ratios have no initializer and start at 0.
    /// </summary>
    public int m_LightningBaseDamage;
    public int m_LightningMaxNumberOfHits = 5;
    public float m_LightningRange = 15;
    public float m_LightningPrimaryTargetAPRatio;
    public float m_LightningSecondaryTargetsAPRatio;
    public RData m_LightningActivateFX;
    public RData m_LightningElectricGateFX;
    public RData m_LightningBoltFX;
    public float m_LightningFadeSpeed = 0.1f;
    public float m_LightningBoltFadeTime = 2f;
    public float m_ElectrocutionWaitTime = 0.2f;
    public string m_LightningCastSFX = "Power_BacklashLightning";
    public string m_LightningElectrocuteSFX = "Electrocute";

    [Header("Step 3: Stone Spike")]
    public float m_SpikeDuration = 3;
    public int m_SpikeFlatDamage = 75;
    public float m_SpikeAPRatio = 9;
    public float m_SpikeRadius = 3;
    public float m_SpikeDelayBeforeDamage = 0.5f;
    public float m_SpikeFadeOutDuration = 1f;
    public RData m_SpikeGroundFX;
    public RData m_SpikeAttackFX;
    public string m_SpikeGroundHitSfx = "GroundHit_SFX";
    public string m_SpikeCracksSfx = "Crack_SFX";
    public string m_SpikeShatterSfx = "Shatter_SFX";

    [Header("Step 4: Prism of Clarity")]
    public float m_PrismDuration = 5;
    public int m_PrismBaseDamage = 100;
    public float m_PrismAPRatio = 3.75f;
    public RData m_PrismFX;
    public string m_PrismActivationSfx = "Power_PrismOfClarity";

    [Header("Step 5: Whirlwind")]
    public float m_WhirlwindDuration;
    public WhirlwindSphereData m_WhirlwindData;
    public float m_WhirlwindSmallRadius = 3f;
    public float m_WhirlwindLargeRadius = 4.5f;
    public float m_WhirlwindTimeBeforeBigCollision = 2;
    public float m_WhirlwindSfxFadeTime = 0.25f;
    public RData m_WhirlwindFX;
    public string m_WhirlwindActivateSfx = "Activate";
    public string m_WhirlwindHitSfx = "HammerHit";
}
