/*
 * Tuning values for CosmicInvasionPower and CosmicInvasionAlien: effects, colors, total attack
 * power, hit rate, alien motion timing and sound names.
 */
using System.Collections.Generic;
using BelmeZa;

public class CosmicInvasionData : PowerData
{
	public RData m_GenericCastingFX;

	public List<FXColor> m_Colors;

	public RData m_AlienFX;

	public float m_TotalAP;

	public int m_AttackPerSec;

	public float m_MoveSpeed;

	public float m_AppearDuration;

	public float m_ChangeDirTimer;

	public string m_AppearSFX;

	public string m_LoopSFX;

	public string m_FireSFX;
}
