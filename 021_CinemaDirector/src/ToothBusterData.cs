/*
 * Holds tuning values for a tooth power: camera shake, effect resources for one big tooth and
 * several small teeth and their explosions, damage, attack power and range for each tooth size,
 * the explosion delay, small-tooth count, spread distances, launch force, blink speed and a list
 * of effect colors.
 */
using BelmeZa;
using System.Collections.Generic;

public class ToothBusterData : PowerData
{
	public CamShake m_CamShake;
	public BelmeZa.RData m_BigTooth;
	public BelmeZa.RData m_BigToothLoop;
	public BelmeZa.RData m_SmallTooth;
	public BelmeZa.RData m_CastingFX;
	public BelmeZa.RData m_BigExplosionFX;
	public BelmeZa.RData m_SmallEpxlosionFX;
	public int m_BigFlatDamage = 50;
	public float m_BigAttackPower = 5f;
	public float m_BigExplosionRange = 6f;
	public int m_SmallFlatDamage = 25;
	public float m_SmallAttackPower = 1f;
	public float m_SmallExplosionRange = 3f;
	public float m_DelayBeforeExplosion = 2f;
	public int m_NbOfSmallTeeth = 5;
	public float m_BlinkSpeed = 5f;
	public float m_MinSmallTeethDistance = 3f;
	public float m_MaxSmallTeehtDistance = 10f;
	public float m_SmallTeethForce = 10f;
	public List<FXColor> m_FXColors = new List<FXColor>();
}
