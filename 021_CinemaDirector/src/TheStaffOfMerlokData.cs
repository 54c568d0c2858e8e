/*
 * Holds the tunable settings for a staff power and five named abilities as public fields: RData
 * effect references, sound names as strings, and numbers for timings, radii, damage and ratios.
 * The class declares no methods, so other code reads and writes every value here. Header
 * attributes split the fields into inspector sections. Fields with no initializer start at their
 * type's default value.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using BelmeZa;

using Random = UnityEngine.Random;

public class TheStaffOfMerlokData : MerlokPowerData
{
    public RData m_StaffFx;
    public RData m_MerlokFX;
    public RData m_ActivationFX;
    public RData m_ImpactFX;
    /// <summary>
    /// This list has no initializer, so it stays null until something assigns it.
    /// </summary>
    public List<FXColor> m_ImpactColor;
    public string m_ActivationSfx      = "StaffOfMerlokAppear_SFX";
    public string m_StaffAppearSfx     = "StaffOfMerlokSwordAppear_SFX";
    public float m_StaffDelayBeforeAppear = 4f;

    [Header("Base Power Settings")]
    public int m_StaffBaseDamage;
    public float m_StaffAPRatio;
    public Vector3 m_StaffBeamOriginOffset;
    public RData m_StaffBeamFX;
    public RData m_StaffBeamGroundImpactFX;

    /// <summary>
    /// Range(0, 1) on the next field limits only the inspector slider, so a value assigned from
    /// code is not clamped to that span.
    /// </summary>
    [Header("Passive Ability Settings")]
    [Range(0, 1)]
    public float m_PassiveHealValue = 0.01f;
    public float m_PassiveHealFrequency = 1f;
    public float m_StaffDamageFrequency = 1f;
    public float m_StaffDamageRadius = 1f;
    [Range(0, 1)]
    public float m_StaffHealPercentOnKill = 0.1f;
    public float m_StaffRange = 10f;
    public float m_StaffBeamRotationSpeed = 10f;
    public float m_StaffBeamActivationDuration = 0.5f;

    /// <summary>
    /// Each named ability section from here down begins with a duration that has no initializer, so
    /// it is 0 until set, unlike the values with defaults that follow.
    /// </summary>
    [Header("Stronghold of Resolution")]
    public float m_StrongholdDuration;
    public int m_StrongholdBaseDamage      = 10;
    public float m_StrongholdAPRatio       = 0.55f;
    public float m_StrongholdHitFrequency  = 3f;
    public float m_StrongholdRadius        = 6.5f;
    public Vector3 m_StrongholdIconOffset;
    public float m_StrongholdParticlesFadeTime = 4f;
    public RData m_StrongholdFX;
    public RData m_StrongholdIconFX;
    public RData m_StrongholdHitFX;
    public string m_StrongholdLoopSfx      = "StrongholdOfResolution_Loop_SFX";
    public string m_StrongholdHitSfx       = "Power_StrongholdOfResolution";

    /// <summary>
    /// No field in this section has an initializer, so every number here is 0 until it is
    /// configured.
    /// </summary>
    [Header("Unicorn Might")]
    public float m_UnicornDuration;
    public int m_UnicornBaseDamage;
    public float m_UnicornAPRatio;
    public int m_UnicornCount;
    public float m_UnicornMoveSpeed;
    public float m_UnicornKnockupStrength;
    public RData m_UnicornFX;
    public string m_UnicornAppearSfx       = "UnicornMight_Appear_SFX";
    public string m_UnicornEnnemyHitSfx    = "UnicornMight_EnemyHit_SFX";
    public string m_UnicornEnnemyLandedSfx = "UnicornMight_EnemyHitGround_SFX";

    [Header("Battle Cry")]
    public float m_BattleCryDuration;
    public float m_BattleCryHealPercent = 0.25f;
    public float m_BattleCryHealDelay   = 0.5f;
    public float m_BattleCryStunDuration= 5f;
    public float m_BattleCryStunRadius  = 8f;
    public float m_BattleCryStunDelay   = 0.8f;
    public RData m_BattleCryFX;
    public string m_BattleCryActivateSfx   = "BattleCryLoop";
    public string m_BattleCryHealSfx       = "BattleCryHeal";

    [Header("Time Breach")]
    public float m_TimeDuration;
    public float m_TimeDelayBeforeStop  = 3f;
    public RData m_TimeFX;
    public string m_TimeAppearSfx       = "Clock_Appears";

    [Header("Sun Flare")]
    public float m_SunDuration;
    /// <summary>
    /// This field defaults to 0.5, but unlike the fields marked with Range above, nothing keeps it
    /// between 0 and 1 in the inspector.
    /// </summary>
    public float m_SunBlindMissChance   = 0.5f;
    public int m_SunBurnDamage          = 25;
    public float m_SunBurnAPRatio       = 1f;
    public float m_SunBurnDamageFrequency = 1f;
    public float m_SunWhiteFlareDelay   = 2f;
    public float m_SunWhiteFlareDuration= 1f;
    public RData m_SunGlareFX;
    public string m_SunAppearSfx        = "Appear_SFX";
}
