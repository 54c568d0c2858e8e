/*
 * Inspector settings for the Manowar power: glow height, damage values, FX assets, paralysis
 * duration and the seconds between attack ticks.
 */
using BelmeZa;
using UnityEngine;


public class ManowarData : PowerData
{
	public float m_YOffsetForGlow = 10.0f;

	public int m_FlatBaseDamage = 50;
	public float m_AttackPowerPercent = 3.0f;
	
	public RData m_SkyGlowFX;
	public RData m_ManowarFX;
	public RData m_ElectrocuteFX;

	public float m_ParalyzeDuration;
	public float m_AttackFrequence;
}
