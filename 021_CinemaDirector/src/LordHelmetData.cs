/*
 * Settings for the helmet power: the casting effect and its colors, the helmet and ally effects,
 * and the appear, loop and attack sound names.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LordHelmetData : PowerData
{	
	public RData m_GenericCastingFX;
	public List<FXColor> m_CastingFXColors;

	public RData m_HelmetFX;
	public RData m_AllyFX;

	public string m_AppearSFX = "LordHelmet_Appear";
	public string m_LoopSFX = "LordHelmet_Loop";
	public string m_AttackSFX = "LordHelmet_Attack";
}
