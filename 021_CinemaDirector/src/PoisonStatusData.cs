/*
 * Hit interval, damage per hit and an optional ready-made HitData for PoisonEffect.
 */
using UnityEngine;

public class PoisonStatusData : StatusEffectData
{
    public float HitFrequency;
    public float DamagePerHit;
	public HitData m_HitData;
}
