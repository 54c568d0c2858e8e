/*
 * Designer settings for the Mirror Me power and its clone: damage, FX, the clone distance, and one
 * clone prefab per knight type.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class MirrorMeData : PowerData
{
	public float m_AttackPower = 1f;
	public int m_FlatBaseDamage;
	public RData m_CastingFX;
	public float m_DistanceToKnight = 3f;
	public List<FXColor> m_CastColors = new List<FXColor>();
	public RData m_AaronArrow;
	public RData m_ClayClones;
	public RData m_MacyClones;
	public RData m_LanceClones;
	public RData m_AaronClones;
	public RData m_AxlClones;
	public RData m_SpawnFX;
	/// <summary>
	/// Hidden from the inspector because MirrorMePower assigns the caster at unleash time.
	/// </summary>
	[HideInInspector]
	public CharacterController m_Caster;
}
