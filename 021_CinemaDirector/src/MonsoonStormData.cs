/*
 * Tuning for Monsoon Storm: rain and cloud FX, heal ticks and a negative enemy speed change.
 */
using BelmeZa;

public class MonsoonStormData : PowerData
{
	public RData m_WeaponFloorImpactFX;
	public RData m_RainFX;
	public RData m_CloudFX;
	public RData m_SlowFX;
	public float m_HealTickFrequency = 1f;
	public float m_HealTickAmountPercent = 0.02f;
	public float m_SlowAmout = -0.25f;
}
