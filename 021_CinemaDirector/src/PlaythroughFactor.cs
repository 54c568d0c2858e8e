/*
 * Serializable pair of damage and HP factors, both defaulting to 1.0.
 */
using UnityEngine;

[System.Serializable]
public class PlaythroughFactor
{
	public float m_DamageReduction = 1.0f;
	public float m_HPReduction = 1.0f;
}
