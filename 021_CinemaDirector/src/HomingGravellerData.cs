/*
 * Extends the inherited kamikaze goblin data with an exploding FX reference and a list of hit FX
 * colours.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HomingGravellerData : KamikazeGoblinData
{
	public RData	m_ExplodingFX		= null;
	public List<FXColor> m_HitFXColors	= new List<FXColor>();
}
