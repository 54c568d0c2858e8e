/*
 * Inspector settings for EarthBehavior: the spike and hit effects, hit colors, damage radius,
 * fade-out time and sound names.
 */
using System;
using BelmeZa;
using System.Collections.Generic;


public class EarthBehaviorData : BehaviorPhaseData
{
	public RData m_EarthBehaviorFX;
	public RData m_HitFX;
	public List<FXColor> m_HitFXColor;


	public float m_StoneSpikeRadius = 5f;
	public float m_StoneSpikeFadeoutDuration = 1f;
	public String m_StoneSpikeAppear_SFX = "StoneSpikeAppear_SFX";
	public String m_StoneSpikeHit_SFX = "StoneSpike_Hit_SFX";
}
