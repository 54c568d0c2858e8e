/*
 * Axl's inspector data: a charge impact resource plus the knockback strength and the upward
 * component ChargeAttackHit applies.
 */
using UnityEngine;
using BelmeZa;

public class AxlData : KnightData
{
	[Header("Experience Related RData")]
    [Rdata] public RData m_ChargeAttackImpact;

	[Header("Axl Attack Stats")]
	public float m_KnockbackStrength = 21.0f;
	public float m_KnockbackHeightOrientation = 0.75f;
}
