/*
 * Inspector settings for the dragon conjuration: the activation effect and its fade, the paralyze
 * duration, the roar sound name, and paralyze effect values.
 */
using System;
using BelmeZa;
using UnityEngine;



public  class DragonConjurationData : ConjurationPhaseData
{
	public RData m_ActivateFx;
	public float m_ParalyzeDuration = 10f;
	public float m_ParalyzeFxFadeDuration = 1f;
	public Color m_ParalyzeFxColor = new Color(0f, 118f, 255f, 255f);
	public String m_RoarSfx = "DragonConjurationRoar";
	public float m_ActivateFxFadeDuration = 2f;

	public DragonConjurationData() : base() { }
}
