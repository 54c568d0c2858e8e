/*
 * Holds the tuning values for StormEye's cyclone and laser, covering cooldowns, ranges, duration,
 * speed and area falloff, plus the effect assets it plays.
 */
using BelmeZa;

public class StormEyeData : EnemyData 
{

	public float m_CycloneCooldown = 20f;
	public float m_LaserCooldown = 3f;
	public float m_CycloneRange = 3f;
	public float m_LaserRange = 10f;

	public float m_CycloneDuration = 8f;
	public float m_CycloneMoveForceMultiplier = 2f;
	public float m_LaserRadius = 2f;
	/// <summary>
	/// Divides the falloff; 0 turns the falloff off in StormEyeFireball.
	/// </summary>
	public float m_LaserAOEDmgBoost = 3f;
	public float m_LaserSpeed = 10;
	
	public RData m_EyeBeamChargeFX;
	public RData m_EyeBeamExplodeFX;
	public RData m_EyeBeamEyeFX;
	public RData m_FireCycloneFX;
	public RData m_FireProjectileFX;
}
