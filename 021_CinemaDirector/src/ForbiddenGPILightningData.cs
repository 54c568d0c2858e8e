/*
 * Tuning values for the lightning zone's strike timing, damage and stun.
 */
using UnityEngine;

public class ForbiddenGPILightningData : ForbiddenGPIData 
{
	public float m_LightningInterval = 4.0f;
	public float m_LightningDamagePercent;
	public float m_StunDuration = 2.0f;
	public float m_DamageMultiplier;
}
