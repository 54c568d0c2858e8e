/*
 * Holds the tunable settings for a staged power. After an intro, a mace swings across the combat
 * zone, up to five optional sub-powers fire between swings, and a final mace drop deals area
 * damage; a passive effect raises max HP. The power component reads every timing, damage, radius,
 * effect and sound value from here. Its waits are in seconds, and the enabled sub-power durations
 * are summed into the overall power duration.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TheMaceOfMerlokData : MerlokPowerData
{
	[Header("General Merlok Power Settings")]
	public RData m_MaceFX;
	public RData m_MerlokFX;
	public RData m_ActivationFX;
    public RData m_ImpactFX;

    [Header("Base Power Settings")]
    public int m_MaceFlatDamage;
    /// <summary>
    /// Each enemy the swing touches takes m_MaceFlatDamage plus this ratio, which is passed as the
    /// hit's AttackPowerPercent.
    /// </summary>
    public float m_MacerAPRatio;

    public RData m_SwingMaceAnim;

    public RData m_MaceEndFX;
    public int m_MaceEndFlatDamage;
    public float m_MaceEndAPRatio;

    public float m_MaceEndAttackRadius;
    public Vector3 m_MaceDropOffsetFX;

    public List<FXColor> m_ImpactFXColor = new List<FXColor>();

    public string m_CastSFX = "MaceOfMerlokAppear_SFX";
    public string m_MaceAppearSFX = "MaceOfMerlokMaceAppear_SFX";
    public string m_MaceSwingSFX = "MaceOfMerlokSwing_SFX";
    public string m_MaceFallSFX = "MaceOfMerlokFall_SFX";

    public float m_MaceDelayBeforeAppear = 4.0f;

    [Header("Passive Ability Settings")]
    public float m_MaxHPIncreasePercent = 0.5f;

    public float m_MaceSwingFXDuration = 2.0f;
    public float m_MaceEndDuration = 1.0f;
    /// <summary>
    /// Wait after the swing animator's END trigger before the drop deals damage around the
    /// combat-zone center.
    /// </summary>
    public float m_MaceEndDelayImpact = 3.0f;

    [Header("Powder Keg")]
    public float m_PowderKegDuration;
    public int m_PowderKegBaseDamage;
    public float m_PowderKegAPRatio;
    public float m_PowderKegExplosionRadius;
    public float m_PowderKegDelayExplosion;
    public float m_PowderKegExplosionDuration;

    public RData m_PowderKegFX;
    public RData m_PowderKegExplosionFX;

    public string m_PowderKegSfX = "PowderKeg_fuse_SFX";
    public string m_PowderKegExplosionSfX = "PowderKeg_explode_SFX";

    [Header("Mechanical Griffin")]
    public float m_MechanicalGriffinDuration;
    public int m_MechanicalGriffinBaseDamage = 50;
    public float m_MechanicalGriffinRadius = 10.0f;
    public float m_MechanicalGriffinAPRatio = 0.5f;
    public float m_MechanicalGriffinExplosionRadius = 2.0f;
    public float m_MechanicalGriffinStunDuration = 1.0f;
    public float m_MechanicalGriffinDelayBetweenFeathers = 1.0f;
    public float m_MechanicalGriffinDelayExplosion = 1.0f;
    public float m_MechanicalGriffinSpawnHeight = 10.0f;
    public RData m_MechanicalGriffinFeatherFX;

    public string m_MechanicalGriffinAppearSfx = "AppearSFX";
    public string m_MechanicalGriffinFallingSfx = "Falling_SFX";
    public string m_MechanicalGriffinHitSfx = "HitSFX";

    [Header("Gaze of the Gorgon")]
    public float m_GazeDuration;
    public float m_GazeDelayBeam = 1.0f;
    public float m_GazeBeamDuration = 3.0f;
    public float m_GazePetrifiedDuration = 4.0f;
	/// <summary>
	/// Added to the aura and beam effect lifetimes so they keep showing a little past their active
	/// time.
	/// </summary>
	public float m_DelayToFadeGaze = 1.0f;

    public RData m_GazeAuraFX;
    public RData m_GazeBeamFX;
    public RData m_GazeExplodeFX;
    public RData m_GazePetrifiedMaterial;

    public string m_GazeBeamSfx = "ShieldSfx";
    public string m_PetrifiedInSfxLinkage = "PetrifiedInSfx";
    public string m_PetrifiedOutSfxLinkage = "PetrifiedOutSfx";

    [Header("Gauntlet of Truth")]
    public float m_GauntletDuration;
    public float m_DelayBeforeGauntletAppear = 1.0f;
    public int m_GauntletBaseDamage = 50;
    public float m_GauntletRadius = 10.0f;
    public float m_GauntletAPRatio = 1.0f;
    public RData m_GauntletFX;

    public string m_GauntletSfx = "Power_GauntletOfTruth";

    [Header("Mouse Trap")]
    public float m_MouseTrapDuration;
    public int m_FlatBaseDamage = 100;
    public float m_TrapAPRatio = 2.25f;
    /// <summary>
    /// Traps are spread evenly around the center. With 3, they sit 0, 120 and 240 degrees apart.
    /// </summary>
    public int m_TrapNumber = 3;
	public float m_FallHeight = 5f;
	public float m_TrapSpawnDistance = 6f;
    public float m_Radius = 2.0f;
    public float m_DelayToFadeTrap = 0.5f;
    public RData m_MouseTrapFX;

    public string m_TrapSfx = "Falling_SFX";
    public string m_TrapAttackHit = "AttackHit_SFX";
}
