/*
 * Tuning values for the LockSmith power: effect references, camera shake, open and explosion
 * delays, spawn distance, explosion damage and range, taunt duration and offset, and explosion
 * colours.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LockSmithData : PowerData
{
	public CamShake m_CamShake;

	public RData m_DynamiteFX;

	public RData m_ChestFX;

	public RData m_ExplosionFX;

	public RData m_BurnHitFX;

	public RData m_BurnFX;

	public float m_OpenDelay = 3f;

	public float m_ExplosionDelay = 0.5f;

	public float m_SpawnDistance = 3f;

	public int m_ExplosionFlatDmg = 50;

	public float m_ExplosionAtackPower = 5f;

	public float m_ExplosionRange = 5f;

	public float m_TauntDuration = 3f;

	public float m_TauntOffset = 1f;

	public List<FXColor> m_ExplosionColors = new List<FXColor>();
}
