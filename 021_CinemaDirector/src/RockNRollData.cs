/*
 * Tuning for the guitar power: FX, Lance-only collision sizes, damage buff values, intro delay,
 * guitar offset and sound IDs.
 */
using BelmeZa;
using UnityEngine;

public class RockNRollData : PowerData {
	public RData m_ActivateFX;
	public RData m_GuitarLaser;
	public RData m_GuitarSmash;
	public RData m_HitGuitarLaser;
	public RData m_GutarFX;

	[Header("This is Lance Specific")]
	public float m_HitCollisionLength = 2f;
	public float m_CanAttackSphereRadius = 4.5f;
	[Header(" ")]
	public int m_FlatBaseDamage = 25;
	public float m_AttackPercent = 0.65f;

	public float m_GuitarIntroDuration = 2f;
	public float m_GuitarPosOffset = 5f;

	public string m_GuitarAppearSFX = "RockNRoll_GuitarAppear";
	public string m_GuitarAttackSFX = "RockNRoll_GuitarAttack";
	public string m_GuitarSoloSFX = "RockNRoll_GuitarSolo"; 
}
