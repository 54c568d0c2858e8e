/*
 * Settings for the love power: heart move speed, casting, paralyze and taunt effects, enemy
 * distances for small, medium and big enemies, and sound names with a loop fade-out time.
 */
using BelmeZa;
using UnityEngine;

public class LovePowerData : PowerData
{
	[Range (0, 50)]
	public float				m_HeartMoveToSpeed;

	[Header("VFX")]
	public RData				m_CastingFx;
	public RData				m_ParalyzeFx;
	public RData				m_TauntFx;

	[Header("Logic Data")]	
	[Range (0, 100)]
	public float				m_SmallEnemyDistance = 3f;
	
	[Range (0, 100)]
	public float				m_MediumEnemyDistance = 5f;
	
	[Range (0, 100)]
	public float				m_BigEnemyDistance = 8f;

	[Header("SFX")]
	public string				m_AppearSfx = "LovePowerAppear";
	public string				m_LoopSfx = "LovePowerLoop";
	public float				m_LoopSfxFadeOut = .25f;
}
