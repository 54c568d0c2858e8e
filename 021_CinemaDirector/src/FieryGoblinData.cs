/*
 * Tunable fiery goblin settings: the fire effect, and the explosion delay and radius.
 */
using UnityEngine;

public class FieryGoblinData : EnemyData {
	public BelmeZa.RData m_GloblinFireFX;
	public float ExplosionDelay = 3f;
	public float ExplosionRadius = 2f;
}
