/*
 * Fire scorpion settings: effect resources, cooldowns in seconds, beam damage tick interval and
 * turn speed.
 */
using BelmeZa;
using UnityEngine;

public class FireScorpionData : RotatingEnemyData
{
	public RData m_AttackImpact;
	public RData m_FireBeam;
	public RData m_FireBeamCharge;
	public RData m_TailBombBall;
	public RData m_TailBombSmallImpact;
	public RData m_TailBombExplosion;
	
	public float m_FireBeamCooldown = 20f;
	public float m_BombCooldown = 2f;
	public float m_BeamDmgInterval = 0.2f;
	public float m_BeamAngularSpeed = 2.5f;
}
