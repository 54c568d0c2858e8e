using UnityEngine;
using BelmeZa;

/// <summary>
/// These are the tuning values for the glowing copy that follows the knight and repeats its
/// attacks.
/// </summary>
public class SidekickData : PowerData
{
	public int m_FlatBAseDamage = 50;
	public float m_AttackPowerPercent = 0.25f;
	
	public string m_ActivationSound = string.Empty; //ACTIVATION SFX
	public float m_SoundFadeTime = 1.0f;

	//activation FX
	public RData m_ActivationFX;
	//clone FX
	public RData m_ClayClones;
	public RData m_MacyClones;
	public RData m_AaronClones;
	public RData m_AaronArrow;
	public RData m_LanceClones;
	public RData m_AxlClones;

	//link FX
	public RData m_KnightGlowFX;
	public RData m_CloneGlowFX;
	public RData m_KnightLinkFX;
	public RData m_CloneLinkFX;
	public RData m_EndFX;

	/// <summary>
	/// Set at runtime by SidekickPower so the clone can find the knight it follows.
	/// </summary>
	[HideInInspector]
	public CharacterController m_Caster;
	/// <summary>
	/// This is the offset behind the knight, in world units along its back direction.
	/// </summary>
	public float m_DistanceToKnight = 1.5f;

	public float m_DelayBeforeSpawn = 0.5f;
	public float m_UnspawnTime = 2.0f; //since 2 : EndFX animation's duration
	public float m_LinkGrowTime = 1.0f; //container, not actual FX's duration
	public float m_LinkResorbTime = 1.0f; //container, not actual FX's duration 
}
