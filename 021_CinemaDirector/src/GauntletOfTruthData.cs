/*
 * Tuning for the gauntlet power: its FX, the damage modifier values and the delay before the
 * effect is applied.
 */
using System;
using UnityEngine;
using BelmeZa;

public class GauntletOfTruthData : PowerData
{
	#region Attributes

	public RData				m_ActivateFX;
	public RData				m_GlowFX;

	public Int32				m_BaseDamage			= 50;
	public Single				m_DamageMultiplier		= 0.7F;

	public Single				m_ActivateWaitingTime	= 0.6F;

	#endregion
}
