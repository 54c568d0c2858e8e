/*
 * Adds spit and impact effects plus hit colours to the firebreather data.
 */
using System.Collections.Generic;
using BelmeZa;

public class RockspitterBouldronData : FirebreatherBloblinData
{
	public RData      		m_SpitFX;
	public RData      		m_SpitImpactFX;
	public List<FXColor>    m_HitFXColors;
}
