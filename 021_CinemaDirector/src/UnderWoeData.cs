/*
 * Tuning for the falling-underwear power: the drop interval, the attack, speed and shrink settings
 * for enemies, the rain range, and the FX and sounds.
 */
using BelmeZa;
using UnityEngine;

public class UnderWoeData : PowerData
{
	public float m_FallCooldown = 1.0f;
	public float m_AttackReducePercent = -0.33f;
	public float m_MovementSpeedPercent = -0.2f;
	public float m_ShrinkDuration = 5.0f;
	public float m_RainRange = 5.0f;
	public float m_UnderwareDiameter = 1.0f;
	public Vector3 m_ShrinkSpeed = new Vector3( 0.1f, 0.1f, 0.1f );
	public Vector3 m_ShrinkScale = new Vector3( 0.5f, 0.5f, 0.5f );
	public float m_m_ShrinkGrowthDelay = 0.5f;

	// FX
	public RData m_ScaleUpFX;
	public RData m_ScaleDownFX;
	public RData m_UnderwareFX;
	public string m_FallSoundName = "UnderWoe_Fall_SFX";
	public string m_ShrinkSoundName = "UnderWoe_V2_SFX";
	public string m_GrowthSoundName = "UnderWoe_Warning_SFX";

	[HideInInspector]
	public CharacterController m_Caster;
}
