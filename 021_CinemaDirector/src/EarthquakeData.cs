/*
 * Inspector values the earthquake power reads: the crack effect, its open and close timings, and
 * the camera shake.
 */
using UnityEngine;
using BelmeZa;

public class EarthquakeData : PowerData
{
	public RData m_CrackFX;

	[Header("Power Options")]
	public float m_CrackOpenTime;
	public float m_CrackClosedTime;
	
	[Header("Cam Shake Options")]
	public CamShake m_CamShake;
}
