/*
 * Names the electric effects and hit colours that StormGraveller uses in place of its fire ones.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class StormGravellerData : GloblinCombustorData
{
	public RData m_ElectricAuraFX;
	public RData m_ExplodingFX;
	public List<FXColor> m_HitFXColors;
	public RData m_SpitFX;
	public RData m_SpitImpactFX;
}
