/*
 * Inspector settings for the sound behavior phase: activation and impact effects with their
 * colours, sound names, hit colour and the timings in seconds.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class SoundBehaviorData : BehaviorPhaseData
{
	[Header("Vfx")]
	public RData                        m_ActivateFx;
	public RData                        m_ImpactFx;
	public List<FXColor>                m_ImpactFxColorList;
	/// <summary>
	/// Counted from each activation, as is m_ActivateFxCooldown, which starts the next cycle.
	/// </summary>
	public float                        m_WaitForAttack 	= 0.6f;
	public Color                        m_HitColor 			= Color.yellow;
	[Header("Sfx")]
	public string                       m_AppearSfx 		= "SoundBehaviorAppear";
	public string                       m_ImpactSfx 		= "SoundBehaviorImpact";
	
	public float                        m_ActivateFxDuration= 3.0f;
	public float                        m_ActivateFxCooldown= 1.5f;
}
