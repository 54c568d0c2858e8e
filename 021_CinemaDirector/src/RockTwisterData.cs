/*
 * Rock Twister settings added to the shared tornado data: the stun length, the casting FX, and the
 * colours applied to the tornado FX.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class RockTwisterData : AbstractTornadoData 
{
	[Header("Effect Params")]
	public float m_StunDuration;
	public RData m_CastingFX;
	public List<FXColor> m_Colours = new List<FXColor>();
}
