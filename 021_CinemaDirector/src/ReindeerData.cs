/*
 * Holds tuning values for the reindeer power: projectile timing, angles and speeds, effect
 * references and colours, sound names, and effect lengths. It carries data only and has no logic.
 */
using UnityEngine;

public class ReindeerData : PowerData 
{
	#region Logic Data
	[Header("Logic Data")]
	public float[] m_ProjectileInterval;
	public Limits m_DefaultLimit;
	/// <summary>
	/// By default there are four angles, one in each diagonal quadrant, 90 degrees apart.
	/// </summary>
	public float[] m_ProjectileAngleArray = new float[] {135.0f,225.0f,315.0f,45.0f};
	public float m_ProjectileDropSpeed = 50.0f;	
	public float m_DistanceOffset = 3.0f;
	public float m_AttackRange = 2.0f;
	public float m_ParalyzeEffectDuration = 4.0f;
	public Color m_ParalyzeEffectColor = Color.cyan;
	#endregion
	
	#region VFX
	[Header("VFX")]
	public BelmeZa.RData m_CastingFx;
	public BelmeZa.RData m_NoiseFx;
	public BelmeZa.RData m_ExplosionFx;
	public BelmeZa.RData m_ProjectileExplosionFx;
	public BelmeZa.RData[] m_ProjectileModelFxArray;
	public BelmeZa.RData m_ShadowFx;
	public FXColor[] m_ShadowFxColorArray;
	#endregion

	#region SFXs
	[Header("SFX")]	
	public string m_AppearSfx = "ReindeerAppear";
	public string m_ExplosionSfx = "ReindeerExplosion";
	public string m_ProjectileGroundedSfx = "ReindeerProjectileGrounded";
	public string m_ProjectileFallingSfx = "ReindeerProjectileFalling";
	public string m_ProjectileTouchedSfx = "ReindeerProjectileTouched";
	#endregion

	#region Values
	public float m_ExplosionFxDuration = 2.0f;
	public float m_ProjectileExplosionFxDuration = 2.0f;
	/// <summary>
	/// The height a projectile model starts from, set apart from m_ProjectileDropSpeed.
	/// </summary>
	public float m_ProjectileModelStartingY = 10.0f;
	public float m_ShadowFxDuration = 4.0f;
	#endregion
}
