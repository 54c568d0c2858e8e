/*
 * Holds the Inspector-set settings for a hammer power and several variant abilities, grouped under
 * headers, and contains no logic of its own. Unity serializes the public fields. The initializers
 * give a new instance its starting values, and fields without one start at zero, null or the first
 * enum value. Some string fields carry sound names, and some RData fields carry effects.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class TheHammerOfMerlokData : MerlokPowerData
{
	/// <summary>
	/// Header attributes only group fields in the Inspector and do not change how they are stored.
	/// </summary>
	[Header("General Merlok Power Settings")]
	public float m_DelayBeforeHammerSpawnStart = 2;
	/// <summary>
	/// Starts as an empty list rather than null, so code reading it on a fresh instance can
	/// enumerate it without a null check.
	/// </summary>
	public List<FXColor> m_ImpactFXColor = new List<FXColor>();
	public RData m_HammerFx;
	public RData m_MerlokFX;
	public RData m_ActivationFX;
	public RData m_ImpactFX;
	public RData m_PulseWaveFX;
	
	[Header("Passive Ability Settings")]
	public float m_DefenseIncreasePercent = 0.1f;
	
	/// <summary>
	/// Every numeric field in this group except the delay and pulse duration has no initializer, so
	/// it is zero until set in the Inspector.
	/// </summary>
	[Header("Base Power Settings")]
	public int m_HammerFlatDamage;
	public float m_HammerAPRatio;
	public float m_HammerDelayBeforeHitAfterIntro = 1.5f;
	public float m_HammerAttackRadius;
	public float m_HammerPulseFXDuration = 2;
	public string m_CastSFX = "TheHammerOfMerlokAppear_SFX ";
	public string m_HammerAppearSfx = "TheHammerOfMerlokHit_SFX";
	public string m_HammerDischargeSfx = "TheHammerOfMerlokDischarge_SFX";
	
	[Header("Special Delivery Settings")]
	public float m_SpecialDeliveryDuration;
	public int m_SpecialDeliveryBaseDamage;
	public float m_SpecialDeliveryAPRatio;
	public float m_SpecialDeliveryExplosionRadius;
	public float m_SpecialDeliveryMaxSpawnDistance;
	public float m_SpecialDeliveryMemoryBitScaling;
	public float m_SpecialDeliveryCrashDelay;
	public float m_SpecialDeliveryItemsSpawnDelay;
	public float m_SpecialDeliveryHealAmountPercent = 0.15f;
	public string m_SpecialDeliveryActivateSfx = "SpecialDelivery_Activate_SFX";
	public string m_SpecialDeliveryExplosionSfx = "SpecialDelivery_Explosion_SFX";
	public RData m_SpecialDeliveryFX;
	public RData m_SpecialDeliveryExplosionFX;
	
	[Header("Rock n'Rumble Settings")]
	public float m_RumbleDuration;
	public int m_RumbleBaseDamage;
	public float m_RumbleAPRatio;
	public float m_RumbleRadius;
	public float m_RumbleFallHeight = 10;
	public float m_RumbleFallingSpeed = 15;
	public float m_RumbleFallingTime = 1.5f;
	public float m_RumbleTimeBetweenWaves = 1.25f;
	public string m_RumbleFallSfx = "RockNRumble_Fall_SFX";
	public string m_RumbleHitSfx = "RockNRumble_Hit_SFX";
	public RData m_RumbleFX;
	public RData m_RumbleExplosionFX;
	
	[Header("Bull Race Settings")]
	public float m_BullDuration;
	public int m_BullBaseDamage;
	public float m_BullAPRatio;
	public float m_BullKnockUpStrength;
	public float m_BullCrossingTime = 1.5f;
	public float m_BullTimeBeforeWave = 0.5f;
	public string m_BullStampedeSfx = "BullRaceStampede_SFX";
	public RData m_BullStampedeFx;
	
	/// <summary>
	/// Unlike most groups, these fields mostly have non-zero defaults, e.g. six roots and a base
	/// damage of 50, so a new instance already has usable numbers.
	/// </summary>
	[Header("Force of Nature Settings")]
	public float m_ForceDuration;
	public int m_ForceBaseDamage = 50;
	public float m_ForceAPRatio = 1.0f;
	public float m_ForceRootDuration = 5.0f;
	public float m_ForcePreRootDuration = 1.5f;
	public float m_ForceSpawnRootDuration = 1.0f;
	public float m_ForceRecessRootDuration = 0.5f;
	public float m_ForceHitFrequency = 1.0f;
	public float m_ForceRootStartAngle;
	public int m_ForceRootAmount = 6;
	public float m_ForceRootSpawningDistance = 2.0f;
	public float m_ForceRootColliderRadius = 3.0f;
	public string m_ForceAppearSfx = "Power_ForceOfNature";
	public string m_ForceRootSfx = "Power_ForceOfNature_Root";
	public RData m_ForceActivateFX;
	public RData m_ForceVinesFX;
	
	/// <summary>
	/// Apart from the sound names, every field here starts at zero or null, or at the first enum
	/// value for the hit strength, so each one needs setting in the Inspector.
	/// </summary>
	[Header("Spirit Fox Settings")]
	public float m_SpiritFoxDuration;
	public int m_SpiritFoxBaseDamage;
	public float m_SpiritFoxAPRatio;
	public float m_SpiritFoxOrbitDistance;
	public float m_SpiritFoxDistanceToStartOrbiting;
	public EHitStrength m_SpiritFoxHitStrength;
	public float m_SpiritFoxOrbitSpeed;
	public float m_SpiritFoxRunAttackSpeed;
	public float m_SpiritFoxAttackCooldown;
	public string m_SpiritFoxAppearSfx = "SpiritFox_Appear_SFX";
	public string m_SpiritFoxAttackSfx = "SpiritFox_Attack_SFX";
	public string m_SpiritFoxHitSfx = "SpiritFox_Hit_SFX";
	public string m_SpiritFoxLoopSfx = "SpiritFox_Loop_SFX";
	public RData m_SpiritFoxFX;
	public RData m_SpiritFoxAttackFX;
	public RData m_SpiritFoxDisappearFX;
}
