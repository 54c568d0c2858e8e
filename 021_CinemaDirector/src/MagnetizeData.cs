/*
 * Tuning for the magnetize power: activation, floor impact and pull trail FX, stun duration and
 * radius, impact damage with its attack-power and per-pulled-enemy percents, and the attraction
 * force and radius.
 */
using BelmeZa;
using UnityEngine;
#pragma warning disable 0414
using System.Xml.Serialization;

public class MagnetizeData : PowerData
{
    public RData        m_FX_Activate;
    public RData        m_FX_WeaponFloorImpact;
    public RData        m_FX_PullTrail;
	public float 		m_StunnedDuration = 3f;
	public int 			m_ImpactFlatBaseDamage = 10;    
    public float        m_ImpactAttackPowerPercent = 50f;
    public float        m_ImpactByEnemyPulledPercent = 25f;
    public float		m_AttractionForce = 0.05f; 
    public float        m_AttractionRadius = 6.9f;          
    public float        m_StunnedRadius = 7f;           // radius aoe of the power origin
}
#pragma warning restore 0414
