/*
 * Settings for LuckConjuration: effect resources, colours and sounds. m_ExplosionFxDuration acts
 * as a threshold on the phase's remaining time, and m_ParalyzeDuration sets the length of each
 * stun.
 */
using UnityEngine;
using BelmeZa;

public class LuckConjurationData : ConjurationPhaseData
{
	public string m_AppearSfx = "LuckConjurationAppear";
	public RData m_CastingFx;
	public FXColor[] m_CastingFxColorArray;
	public RData m_CloverFx;
	public RData m_CloverBlendingFx;
	public float m_CloverBlendingFxWaitDuration;
	public string m_ExplodeSfx = "LuckConjurationExplode";
	public RData m_ExplosionFx;
	public FXColor[] m_ExplosionFxColorArray;
	public float m_ParalyzeDuration = 10f;
	public float m_CloverFxDuration = 2.1f;
	public float m_CloverBlendingFxDurationOffset = 0.5f;
	public float m_ExplosionFxDuration = 0.6f;
	public float m_ExplosionFxYOffset = 7.5f;
}
