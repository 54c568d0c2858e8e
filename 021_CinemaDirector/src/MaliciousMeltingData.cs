/*
 * Settings for the lava-trap power: FX references, damage and slow values, sound names, and the
 * attack-power ratio used when an enemy casts it.
 */
using BelmeZa;
using UnityEngine;

public class MaliciousMeltingData : PowerData
{
    [Header("")]
	public RData m_ForbiddenAuraFX;
	public RData m_GeyserFX;
	public RData m_LavaTrapFX;
	public RData m_GenericFireFX;
	public RData m_FaceFX;

	public int m_FlatBaseDamage;
	public float m_AP;
	public float m_SlowRatio;
	public float m_DamageFrequence;

	public string m_LoopSFX;
	public string m_AppearSFX;
	public string m_PuddleAppearSFX;
	public string m_HitSFX;
	public string m_DissolveSFX;

	[Header("Boss Damage Ratio")] public float m_BossDmgRatio = 0.5f;
}
