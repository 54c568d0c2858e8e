/*
 * Inspector-tuned settings for the frog behavior phase: effect references, sound names hidden from
 * the inspector, and values for jump timing, speed and range, impact size and camera shake.
 */
using UnityEngine;
using BelmeZa;

public class FrogBehaviorData : BehaviorPhaseData
{
	// vfx
	public RData m_FrogJumpFX;
	public RData m_SmashFX;
	// sfx
	[HideInInspector]
	public string m_JumpSFX = "FrogBehaviorJump_SFX";
	[HideInInspector]
	public string m_FrogAppearSFX = "FrogBehaviorAppear_SFX";
	// options
	public float m_JumpDelay;
	public float m_FrogSpawnHeight;
	public float m_FrogSpawnOut = 0.4f;
	public float m_JumpSpeed = 5f;
	/// <summary>
	/// FrogBehaviorFrogSquash uses this both as the x and z size of the impact box and as the
	/// radius of the enemy search.
	/// </summary>
	public float m_ImpactRadius = 2.6f;
	public float m_CrackDuration = 2f; // smash effect
	public float m_SquishDuration = 1f;
	/// <summary>
	/// Radius of the random landing point picked when no enemy is found.
	/// </summary>
	public float m_FrogJumpMAXRange = 4f;

	// personal camera shake
	[Header("CamShake Options")]
	public float m_CamShakeDuration = 0.8f;
	public float m_CamShakeInstensity = 20f;
	public float m_CamShakeDampening = 0.97f;
}
