/*
 * Settings for root damage; a non-null m_DamageData is used instead of m_DamagePerHit.
 */
using UnityEngine;
using BelmeZa;

public class ForceOfNatureStatusEffectData : StatusEffectData
{
	#region Members

	public HitData m_DamageData = null;

	public float m_DamagePerHit = 1;
	public float m_HitFrequency = 1;

	public RData m_FX_Impact;

	#endregion
}
