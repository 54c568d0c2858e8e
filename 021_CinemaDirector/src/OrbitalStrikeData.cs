/*
 * Serialized tuning for the orbital strike power: damage, the timing between crosshair, beam and
 * hit, the explosion and spawn ranges, and the effect resources it plays.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

[System.Serializable]
public class OrbitalStrikeData : PowerData {

	public List<FXColor> m_CastingColors = new List<FXColor> ();

	public int m_FlatBaseDmg = 50;
	public float m_AttackPower = 3.5f;

	public float m_CDBetweenShot = 3f;
	public float m_CDBeforeBeam = 2f;

	public float m_ExplosionRange = 5f;
	public float m_SpawnRangeAroundKnight = 30f;

	public float m_DelayBeforeDmg = 0.5f;

	public RData m_CrosshairFX;
	public RData m_BeamFX;
	public RData m_CastingFX;
}
