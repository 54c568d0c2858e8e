/*
 * Damage, tick interval in seconds, fire collider size and the two FX used by
 * MightOfTheMagicianEffect.
 */
using UnityEngine;

public class MightOfTheMagicianEffectData : StatusEffectData
{
    public HitData m_Damage;
    public float m_HitFrequency;
	[Tooltip("X is the Width, Y the height and Z is the Range, depth.")]
	public Vector3 m_ColliderSize;
    public BelmeZa.RData m_MightOfMagicianFX;
    public BelmeZa.RData m_ShieldActivationFX;
}
