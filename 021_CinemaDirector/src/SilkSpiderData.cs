/*
 * Holds tuning values for a spider summon power: four FX references, base damage and attack
 * percentages for the explosion and poison, poison frequency, and the timings, distances and
 * explosion radius.
 */
using UnityEngine;
using BelmeZa;

public class SilkSpiderData : PowerData
{
	public RData m_SpiderWebFX;
	public RData m_SummonFX;
	public RData m_SpiderFX;
	public RData m_ExplosionFX;

	public int    m_FlatBaseDamage       = 100;
	public float  m_ExplosionAttackPercent = 5f;
	public float  m_PoisionAttackPercent = 1f;
	public float  m_PoisonAttackFrequence = 1f;
	public float  m_AppearDistanceFromKnight = 3f;
	public float  m_WebDuration          = 5f;
	public float  m_WaitSpiderTimer      = 3f;
	public float  m_SpiderDuration       = 3f;
	public float  m_PosionEffectDuration = 5f;
	public float  m_ExposionDuration     = 1f;
	public float  m_EnableColliderTimer  = 0.5f;
	public float  m_ExplodeRadius        = 3f;
}
