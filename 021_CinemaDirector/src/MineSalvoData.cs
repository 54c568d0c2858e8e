/*
 * Serializable settings for a mine ability: a cooldown, spawn delays, a mine cap, a radius,
 * detonation timings, a damage percentage and an effect.
 */
using UnityEngine;

[System.Serializable]
public class MineSalvoData 
{
	public float m_Cooldown;
	public float m_DelayBeforeRushing;
	public float m_DelayBetweenMines;
	public int m_MaxMines;
	
	public float m_Radius;
	
	public float m_DetonationDelay;
	public float m_ExplosionDelay;
	public float m_AutoDamagePercentage;
	
	public BelmeZa.RData m_MineFX;
}
