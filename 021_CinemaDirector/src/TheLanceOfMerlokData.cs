/*
 * Holds the Inspector-tunable settings for the lance power: FX references, sound names, damage
 * values, timings and radii, grouped by [Header] into the base lance, the passive bonus and five
 * sub-powers. Each sub-power group has its own duration field, and all of those default to 0.
 * String fields hold sound names, and RData fields hold effect references that default to null.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class TheLanceOfMerlokData : MerlokPowerData 
{
	public RData m_LanceFX 				= null;
	public RData m_MerlokFX 			= null;
	public RData m_ActivationFX 		= null;
	public RData m_ImpactFX 			= null;
	public RData m_SmallLanceFX			= null;
	/// <summary>
	/// Colours for the impact FX; null until assigned in data.
	/// </summary>
	public List<FXColor> m_ImpactColor	= null;

	public string m_ActivationSfx = "LanceOfMerlokAppear_SFX";

    [Header("Base Power Settings")]
    public int 		m_LanceBaseDamage		= 0;
    public float 	m_LanceAPRatio			= 0.0f;
    /// <summary>
    /// Radius of each lance's damage area.
    /// </summary>
    public float 	m_LanceDamageRadius 	= 2.0f;
    /// <summary>
    /// Spacing between consecutive lances.
    /// </summary>
    public float 	m_DistanceBetweenLances = 0.25f;
    public float 	m_LanceDuration 		= 1.0f;
    public float 	m_LanceDelayBeforeAppearSfx = 3.0f;
	public string	m_LanceAppearSfx		= "LanceOfMerlokLanceAppear_SFX";
	public string	m_LanceHitSfx			= "LanceOfMerlokHit_SFX";

    [Header("Passive Ability Settings")]
    public float m_CritChanceBonusPercent	= 0.3f;
	/// <summary>
	/// Unity shows this as a slider and clamps Inspector edits to the 0 to 1 range.
	/// </summary>
	[Range(0.0f, 1.0f)]
	public float m_TargetDamageMultiplierPercent = 1.0f;

    [Header("Target Blaster Settings")]
    public float m_TargetDuration		= 0.0f;
    public float m_TargetRange 			= 10.0f;
    public float m_TargetUIFadeTime		= 5.0f;
    public int 	m_TargetBaseDamage		= 0;
	public RData m_TargetBlasterGlowFx	= null;
	public RData m_TargetBlasterUIFx	= null;
	public string m_TargetSfx = "Power_TargetBlaster";

	[Header("Quicksand Settings")]
	public float m_QuicksandDuration 			= 0.0f;
	/// <summary>
	/// Slow amount applied by the quicksand.
	/// </summary>
	public float m_QuicksandSlow				= 0.25f;
	public float m_QuicksandPullAcceleration 	= 0.1f;
	public RData m_QuicksandSlowFX				= null;
	public string m_QuicksandLoopSfx			= "Power_Quicksand_Loop";
	public string m_QuicksandImpactSfx			= "Power_Quicksand_Impact";
	public RData m_Quicksand_ActivateFX			= null;

	[Header("Ice Rain Settings")]
	public float m_IceRainDuration 				= 0.0f;
	public float m_IceRainRadius 				= 10.0f;
	public int 	m_IceRainBaseDamage 			= 50;
	public float m_IceRainAPRatio 				= 0.5f;
	public float m_IceRainExplosionRadius 		= 2.0f;
	public float m_IceRainFreezeDuration 		= 1.0f;
	/// <summary>
	/// Seconds between falling icicles.
	/// </summary>
	public float m_IceRainDelayBetweenIcicles	= 1.0f;
	public float m_IceRainIcicleLifetime 		= 1.0f;
	/// <summary>
	/// Height above the ground at which each icicle spawns.
	/// </summary>
	public float m_IceRainIcicleSpawnHeight 	= 10.0f;
	public RData m_IceRainIcicleFX				= null;
	public RData m_IceRainIcicleExplosionFX 	= null;
	public string m_IceRainFallingSfx			= "Falling_SFX";
	public string m_IceRainHitSfx				= "Hit_SFX";

	[Header("Ship Wrecker Settings")]
	public float m_ShipDuration 				= 0.0f;
	public int m_ShipBaseDamage 				= 100;
	public float m_ShipAPRatio 					= 7.5f;
	public float m_ShipAnchorSpeed 				= 15.0f;
	public RData m_ShipAnchorFX					= null;
	public float m_ShipImpactDelay 				= 2.4f;
	public RData m_ShipFallImpactFX				= null;
	public float m_ShipAnchorTravelDistance 	= 27.0f;
	public RData m_ShipCrackFX					= null;
	public float m_ShipDelayBeforeEnemyDies 	= 1.0f;
	/// <summary>
	/// Offset applied to the ship's spawn point; it defaults to one unit along Vector3.back.
	/// </summary>
	public Vector3 m_ShipSpawnOffset 			= Vector3.back;
	public float m_ShipImpactLifetime 			= 2.0f;
	public string m_ShipSpawnSfx				= "Spawn_SFX";
	public string m_ShipImpactSfx				= "Impact_SFX";

	[Header("Globe of Light Settings")]
	public float m_GlobeDuration 			= 0.0f;
	public RData m_GlobeActivateFX			= null;
	public RData m_GlobeBeamThinFX			= null;
	public RData m_GlobeBeamWideFX			= null;
	public RData m_GlobeHealFX				= null;
	public int 	m_GlobeDamage 				= 25;
	/// <summary>
	/// Seconds between globe attacks; m_GlobeHealFrequence below sets the heal interval separately.
	/// </summary>
	public float m_GlobeAttackFrequence 	= 1.0f;
	public float m_GlobeAPRatio 			= 0.5f;
	/// <summary>
	/// Heal amount as a fraction: 0.02 is 2%.
	/// </summary>
	public float m_GlobeHealPercentage 		= 0.02f;
	public float m_GlobeHealFrequence 		= 1.0f;
	public string m_GlobeLoopSfx			= "Power_GlobeOfLight_Loop";
	public string m_GlobeIncinerateSfx		= "Incinerate_SFX";
	public string m_GlobeHealSfx			= "Heal_SFX";
}
