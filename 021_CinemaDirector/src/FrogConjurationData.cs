using UnityEngine;
using BelmeZa;

public class FrogConjurationData : ConjurationPhaseData
{
	public RData m_FrogStartFX;
	/// <summary>
	/// Tongue effect asset; UseTongueAttack plays it at the frog's position.
	/// </summary>
	public RData m_FrogTongueFX;
	public RData m_GenParalyzeFX;
	[Header("Frog Options")]
	public bool m_SpawnFrogInCenter;
	public float m_TongueEffectAngle;
	public float m_TongueEffectRange;
	public float m_FrogFadeTime;
	public float m_TongueRotationSpeed;
	public float m_TongueStartDelay;
	public float m_FrogSpawnDistanceFromMech = 5f;
	public float m_FrogTongueStrength = 30;
	[Header("Paralysis Options")]
	public float m_ImmobilityDuration = 3f;
	public float m_ImmobilityFadeTime = 0.5f;
}
