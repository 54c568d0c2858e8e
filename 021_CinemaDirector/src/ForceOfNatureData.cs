/*
 * Settings for the vine root power; VinePuddle copies them into a VineAttackData when the roots
 * spawn.
 */
using UnityEngine;
using BelmeZa;

public class ForceOfNatureData : PowerData
{
	#region Members

	/// <summary>
	/// In degrees; SpawnRoots converts it to radians to offset the first root on the ring.
	/// </summary>
	public float m_RootStartAngle = 0f;

	public RData m_FX_Activate;
	public RData m_FX_Impact;
	public RData m_FX_Vines;
	
	[HideInInspector]
    public CharacterController m_Caster = null;

	public int m_FlatBaseDamage = 50;
	public float m_AttackPowerPercent = 1f;

	public float m_RootDuration = 5f;
	public float m_PreRootDuration = 1.5f;
	public float m_SpawnRootDuration = 1f;
	public float m_RecessRootDuration = 0.5f;
	public float m_HitFrequency = 1f;

	public int m_RootAmount = 6;

	public float m_RootSpawningDistance = 2f;
	public float m_RootColliderRadius = 3f;

	#endregion
}
