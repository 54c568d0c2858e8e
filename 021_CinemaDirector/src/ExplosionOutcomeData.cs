/*
 * Designer-set effects, range and delay that ExplosionOutcome copies into the explosion effect's
 * settings.
 */
using BelmeZa;
using UnityEngine;

public class ExplosionOutcomeData : OutcomePhaseData
{
	public RData m_AuraFX;

	public RData m_RadiateFX;

	public RData m_ExplosionFX;

	public float m_ExplosionRange = 5f;

	public float m_ExplosionDelay = 1f;

	public float m_OutcomeDuration = 20f;
}
