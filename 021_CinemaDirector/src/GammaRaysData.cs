/*
 * Tuning for the gamma rays power: beam damage over time, the cone size and the blind miss chance.
 */
using System;
using UnityEngine;
using BelmeZa;

public class GammaRaysData : PowerData
{
    [Header ("Ray Values")]
	public Int32			m_BeamFlatDamage;
    public Single			m_BeamAP;
	public Single			m_DoTHitFrequency;
	[Tooltip ("X -> Beam Width\nY -> Beam Range")]
	public Vector2    m_RayDimensions;

	[Header("Blind Effect Values")]
	public Single		    m_BlindMissChance;

	public RData		    m_Lazors;
}
