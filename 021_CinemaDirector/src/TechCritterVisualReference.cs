/*
 * Scene anchors for the tech critter: spider launch point, melee sampler and ray spawn transforms.
 */
using UnityEngine;

public class TechCritterVisualReference : EnemyVisualReference
{
	public Transform m_SpiderProjectileStart;

	public CollisionSampler m_MeleeColisionSample;

	public Transform[] m_RaySpawnPosition;
}
