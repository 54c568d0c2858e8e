/*
 * WhiparellaSOA's inspector data: whip and shield effect resources, both cooldowns in seconds, the
 * whip impact duration, and the venom bite settings.
 */
using UnityEngine;
using BelmeZa;

public class WhiparellaSOAData : WhiparellaData {

	[Header("Whip Strike")]
	public RData m_WhipStrike;
	public RData m_WhipStrikeImpact;
	public RData m_WhipStrikeAnticipation;
	public float m_WhipStrikeCooldownTime = 3.0f;
	public float m_WhipStrikeFXDuration = 5.0f;

	[Header("Venom Bite")]
	public RData m_ShieldOfAbsorbtionFX;
	public float m_VenomBiteCooldownTime = 12.0f;
	public VenomBiteData m_VenomBiteData;
}
