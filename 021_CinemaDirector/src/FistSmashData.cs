/*
 * Damage tuning for fist smash: flat base and attack power percent for the direct hit and for the
 * shockwave, plus FistCount.
 */
using UnityEngine;
using BelmeZa;

public class FistSmashData : PowerData 
{
	public int m_DirectFlatBaseDamage = 10 ;
	public float DirectAttackPowerPercent = 30 ;
	public int m_ShockWaveFlatBaseDamage = 10 ;
	public float ShockwaveAttackPowerPercent = 10 ;
	public int FistCount = 6;
}
