/*
 * Editor-set configuration for the porcupine hug power. It holds resource references for the
 * casting, head, back, trail and preset effects, one shield effect per knight type, sound names,
 * the spike radius, damage-over-time and knockback values, and the glow color and metal texture
 * used on the caster's materials.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class PorcupineHugData : PowerData
{
	[Header("OtherInfos")]
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_BackFX;
	/// <summary>
	/// GetKnightShield picks one of these five shield effects based on the caster's knight type.
	/// </summary>
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_HeadFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_ShieldClayFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_ShieldMacyFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_ShieldArronFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_ShieldLanceFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_ShieldAxlFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_GenericCastingFX;
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_GenericPixelTrailFX;
	/// <summary>
	/// Prefab spawned on the caster; the five enemy slots are created as its children.
	/// </summary>
	[AllalorResourceAttributeField(typeof (GameObject), new string[] {"PowerFX"})]
	public RData m_KnightPresetPrefab;
	
	public List<FXColor> m_GenericCasting_Color;
	
	/// <summary>
	/// Distance of each enemy slot from the caster, and also the search radius around each slot.
	/// </summary>
	public float m_SpikeRadius;
	public int m_FlatBaseDamage;
	public float m_AP;
	public float m_DOTHitFrequency;
	/// <summary>
	/// Added to the caster's move speed for each enemy held, and taken back when that enemy dies or
	/// the power ends.
	/// </summary>
	public float m_SpeedMultipler;
	public float m_KnockbackStrength;
	
	[AllalorResourceAttributeField(typeof (AudioObject), new string[] {"Sound"})]
	public string m_AppearSFX;
	[AllalorResourceAttributeField(typeof (AudioObject), new string[] {"Sound"})]
	public string m_LoopSFX;
	[AllalorResourceAttributeField(typeof (AudioObject), new string[] {"Sound"})]
	public string m_StunkSFX;
	
	public Color m_SilverGlow;
    public Texture m_MetalTexture;
}
