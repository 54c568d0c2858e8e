/*
 * Holds the lava dragon's tuning: FX references for the dragon, trail, wind zone, tornado and
 * nova, plus base damage, attack-power percent, hit frequency, radius and timings for the lava
 * burn and the closing nova.
 */
using UnityEngine;
using BelmeZa;

public class LavaDragonData : PowerData {
	public RData m_ColliderFX;
	public RData m_TrailFX;
	public RData m_WindZone;
	public RData m_Nova;
	public RData m_DragonFX;
	public RData m_CastEndFX;
	public RData m_LavaTornado;

	public int m_LavaDotBaseDamage = 10;
	public float m_LavaDamagePowerPercent;
	public float m_LavaDamageHitFrequency;

	public int m_NovaFlatBaseDamage = 10;
	public float m_NovaDamagePowerPercent;
	public float m_NovaRadius;
	public float m_TimeBeforeExplode;
	public float m_TimeFadeNova = 2.0f;
}
