/*
 * Tuning values for CorruptingCrushPower: damage, tick timing, zone radius, active duration,
 * shake, effects and sound names. m_BossDmgRatio scales attack power when an enemy casts it.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class CorruptingCrushData : PowerData
{
	[Header("")]
	public int m_FlatDamage;

	public float m_AttackPower;

	public float m_DelayBeforeDamage;

	public float m_DelayBetweenDamage;

	public float m_DamageZoneRadius;

	public float m_TruePowerDuration;

	public CamShake m_AppearShake;

	public RData m_ForbiddenAuraFX;

	public List<FXColor> m_ForbiddenAuraFXColors;

	public RData m_ImpactFX;

	public RData m_CorruptingCrushFX;

	[Header("Boss Damage Ratio")]
	public float m_BossDmgRatio = 0.5f;

	public string m_Appear_SFX = "Appear_SFX";

	public string m_Blast_SFX = "Blast_SFX";

	public string m_LaughLoop_SFX = "LaughLoop_SFX";
}
