/*
 * Inspector-tuned values for the squirrel power: FX references and colors, collectable spawn and
 * heal settings, element attack and impact settings, and sound IDs with fade times. Range
 * attributes bound only the inspector sliders.
 */
using UnityEngine;

using System;

public class PowerOfSquirrelData : PowerData
{
	[UnityEngine.Header("VFX")]
	public BelmeZa.RData m_CastingFx;
	public FXColor[] m_CastingFxColorArray;
	
	public BelmeZa.RData m_ComboImpactFx;
	public FXColor[] m_ComboImpactFxColorArray;
	
	public BelmeZa.RData m_ElementFx;
    public BelmeZa.RData m_TransformationFx;
	public BelmeZa.RData m_ExplosionFx;
	
	public BelmeZa.RData m_CollectableFx;
	public BelmeZa.RData m_CollectableIdleFx;

	[UnityEngine.Header("Collectable Data")]
	[UnityEngine.Range(1f, 50f)]
	public float m_CollectableDistance = 8f;
	public float m_CollectableExplosionForce = 1.5f;
	[UnityEngine.Range(0.01f, 1f)]
	public float m_CollectableHealPercent = 0.04f;

	[UnityEngine.Header("Element Data")]
	public int m_FlatDamage = 50;
	public float m_AttackPercent = 2f;
	public float m_KnockBackForce = 30f;

	/// <summary>
	/// The x ratios may fall below 0 or rise above 1, so positions can lie outside the span they
	/// scale.
	/// </summary>
	[UnityEngine.Range(-2f, 0.5f)]
	public float m_ElementMinXRatio = -0.25f;
	[UnityEngine.Range(0.5f, 2f)]
	public float m_ElementMaxXRatio = 1.25f;
	[UnityEngine.Range(0f, 1f)]
	public float m_ElementYRatio = 0.5f;
	
	public float m_ElementAttackDuration = 0.4f;

	public float m_ElementImpactRadius = 5;
	public float m_ElementImpactCooldown = 1.0f;
	/// <summary>
	/// Defaults to 3 impacts, one every m_ElementImpactCooldown seconds within
	/// m_ElementImpactRadius.
	/// </summary>
	public int m_ElementImpactCount = 3;

	[UnityEngine.Header("SFX")]
	public string m_AppearSfx = "PowerOfSquirrelAppear";
	public string m_HealSfx = "PowerOfSquirrelHeal";
	public string m_JumpSfx = "PowerOfSquirrelJump";
	public string m_LandSfx = "PowerOfSquirrelLand";
	public string m_TransformSfx = "PowerOfSquirrelTransform";
	public string m_TransformHittedSfx = "PowerOfSquirrelTransformHitted";
	public string m_LoopSfx = "PowerOfSquirrelLoop";
	public float m_LoopSfxFadeOut = 0.5f;

	public float m_ComboImpactFxDuration = 2.0f;
    public float m_ExplosionFxDuration = 2.0f;

    public float m_CollectableIdleFxFadeOut = 0.5f;
}
