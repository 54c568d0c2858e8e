/*
 * Timing and strength settings for the tornado conjuration. The waits run one after another, so
 * each timing counts from the end of the previous wait.
 */
using UnityEngine;
using BelmeZa;

public class
	WindConjurationData : ConjurationPhaseData
{
	[Tooltip("Once Combo is cast, this delays the time at which enemies are thrown into the air")]
	public float			m_TossEnemiesUpDelay;
	
	[Tooltip("If this is set to 0, enemies are just thrown into the air, no need to set 'StopEnemies'")]
	public float			m_TrappedInAirDuration;
	public float			m_StopEnemiesInAirTiming;
	
	public float			m_StunDuration;
	public float			m_KnockUpStrength;

	public BelmeZa.RData		m_TornadoFX;
}
