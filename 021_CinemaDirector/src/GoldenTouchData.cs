/*
 * Inspector settings for the golden touch power: trail and impact colours, aura and impact
 * effects, memory bit drop chance and quantities, and spawn radius.
 */
using UnityEngine;
using System.Collections.Generic;

using BelmeZa;

public class GoldenTouchData : PowerData
{
	public Color    m_TrailColor 				= Color.yellow;

	public RData    m_AuraFX;

	public float 	m_MemoryBitsDropPercent 	= 0.25f;

	public RData    m_WeaponFloorImpactFX;
	
	public List<FXColor> m_WeaponFloorImpactFXColor;

	public float 	m_DropQtePercentEnemy		= 0.25f;
	public float 	m_DropQtePercentBoss		= 0.10f;
	
	public float 	m_SpawnRadius				= 5.0f;
}
