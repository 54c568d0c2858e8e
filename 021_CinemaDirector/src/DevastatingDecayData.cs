/*
 * Holds the tunable values for a decay power: damage-over-time numbers, food and heal settings,
 * effect assets and colours, and a damage ratio for enemy casters.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class DevastatingDecayData : PowerData 
{
	[Header("DoT Settings")]
	public int m_DotFlatDamage;
	public float m_DotAPPercent;
	public float m_DotHitFrequency;
	public Color m_DotColour;
	
	[Header("Other Settings")]
	public CamShake m_CamShakeSettings;
	public float m_SkullMoveSpeed;
	public float m_SkullReactionTime;
	
	public float m_FoodDuration;
	public float m_HealAmount;
	public float m_LegSizePercent;
	
	public float m_IconLaughDelay;
	
	public float m_PlayerIconAppearDelay;
	
	public RData m_IconFX;
	public RData m_ChickenLegFX;
	public RData m_DeathPoofFX;
	public RData m_NinjaPuffFX;
	public RData m_SkullsFX;
	public RData m_AuraFX;
	public RData m_GenHealFX;
	[Header("Boss Damage Ratio")]
	public float m_BossDmgRatio = 0.5f;
	/// <summary>
	/// DevastatingDecayPower picks one entry per knight type: Axl 0, Aaron 1, Clay 2, Lance 3, Macy
	/// 4.
	/// </summary>
	public RData[] m_WeaponGlowFX = new RData[5];
	
	
	public List<FXColor> m_WeaponColours = new List<FXColor>();
	public List<FXColor> m_AuraColours = new List<FXColor>();
}
