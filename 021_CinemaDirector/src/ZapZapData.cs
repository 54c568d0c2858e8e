/*
 * Tuning values for the ZapZap power: three effect references, plus damage, paralysis, gate timing
 * and trap radius read by the traps.
 */
using UnityEngine;
using BelmeZa;

public class ZapZapData : PowerData
{
	public RData m_ZapZap ;
	public RData m_ZapZap_ElectricGate ;
	public RData m_ZapZap_Hit ;

	public int m_FlatBaseDamage = 50 ;
	public float m_ZapZap_AttackPowerPercent = 6.0f ;
	public float m_ParalyzedDuration = 5.0f ;
	public float m_GateFXDuration = 5.0f ;
	public float m_Radius = 1.0f ;
	public float m_GateFXFadeAt  = 0.0f;
}
