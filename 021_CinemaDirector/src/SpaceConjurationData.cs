/*
 * Tuning for the conjuration phase: magnet FX assets, appear sound, pull force, FX height offset
 * and the delay before the loop FX.
 */
using BelmeZa;
using UnityEngine;

public class SpaceConjurationData : ConjurationPhaseData 
{
	public RData m_MagnetFx = null;
	public RData m_MagnetLoopFx = null;
	public string m_AppearSfx = "SpaceConjurationAppear";
	public float m_MagnetForce = 15f;
	public float m_MagnetFxYOffset = 1.1f;
	public float m_WaitMagnetLoopFx = 1f;
}
