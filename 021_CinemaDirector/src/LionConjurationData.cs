/*
 * Tuning for the lion conjuration: activation effect, fear duration and roar sound name.
 */
using BelmeZa;
using UnityEngine;

public class LionConjurationData : ConjurationPhaseData
{
	public RData m_ActivateFx = null;

	public float m_FearDuration = 10f;

	public string m_RoarSfx = "LionConjurationRoar";
}
