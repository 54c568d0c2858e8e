/*
 * Tunes the reflective shield power.
 */
using UnityEngine;

public class ReflectiveShieldData : PowerData
{
	/// <summary>
	/// Used by ReflectiveShieldPower as the DamageReduction of the received-damage effect.
	/// </summary>
	public float DamageMultiplier = -0.3f;
}
