/*
 * Tuning for a single tornado, read by WindBehaviorTornado for knockback, hit FX and its swinging
 * motion.
 */
using UnityEngine;
using BelmeZa;

		public class
	WindBehaviorData : BehaviorPhaseData
{
	[Header("Individual Tornado Behaviour")]
	public float					m_KnockbackStrength;
	
	[Tooltip("Increased speed also increases back and forth amplitude")]
	public float					m_TornadoMoveSpeed;
	
	/// <summary>
	/// The tornado's movement loop also uses this as the speed above which side kicks are allowed
	/// again.
	/// </summary>
	[Tooltip("Max Distance that tornado can travel up or down from spawn position")]
	public float					m_MaxDistanceFromCenter;
	
	[Tooltip("Swing Amplitude increases back and forth movement")]
	public float					m_TornadoSwingAmplitude;
	
	public RData			m_TornadoFX;

	public RData			m_GenericHitFX;

	public EPowerColor				m_ComboPowerColor;
}
