/*
 * Tuning for the roar: search radius, knockback force and stun duration.
 */
using UnityEngine;

public class RoaringRighteousnessData : PowerData {
	public float m_KnockbackRadius = 6f;
	public float m_KnockbackForce = 10;

	public float m_StunDuration = 5.0f;
}
