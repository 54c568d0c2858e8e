/*
 * Serializable settings for an ability: a cooldown, a damage duration, a vehicle angular speed and
 * one effect reference.
 */
using UnityEngine;
using BelmeZa;

[System.Serializable]
public class GreatWallsData 
{	
	public float m_Cooldown;
	public float m_DamageDuration;
	public float m_VehicleAngularSpeed;
	
	public RData m_FirewallFX;
}
