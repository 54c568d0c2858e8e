/*
 * Tuning for MagmaClapper: eruption cooldown in seconds, plus the pooled effects for spit, floor
 * trail, eruption ball, impact and smoke.
 */
using UnityEngine;

public class MagmaClapperData : EnemyData
{
	public float MagmaSpitTrailDuration;
	public float MagmaEruptionAmountOfBalls;
	public float MagmaEruptionCooldown;

	public BelmeZa.RData m_MagmaBall;
	public BelmeZa.RData m_MagmaBallFloor;
	public BelmeZa.RData m_MagmaEruptBall;
	public BelmeZa.RData m_MagmaEruptImpact;
	public BelmeZa.RData m_MagmaEruptSmoke;
}
