/*
 * Tuning values for the fire zone's idle and column timing and damage.
 */
using UnityEngine;

public class ForbiddenGPIFireData : ForbiddenGPIData 
{
	[Header("GPI FIRE DATA")]
	public float m_FireColumnDelay = 4.0f;
	public float m_FireColumnDuration = 2.0f;
	public float m_FireColumnDamageMultiplier = 2.0f;
}
