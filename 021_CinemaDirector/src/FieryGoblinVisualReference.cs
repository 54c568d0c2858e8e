/*
 * Fiery goblin scene references: melee collision sampler, self-destruct material and fire attach
 * point.
 */
using UnityEngine;

public class FieryGoblinVisualReference : EnemyVisualReference {
	public CollisionSampler CollisionSampler;
	public Material m_SelfDestructMat;
	public Transform m_SelfFireOrigin;

	protected override void OnDestroy() {
		m_SelfDestructMat = null;
		CollisionSampler = null;

		base.OnDestroy();
	}
}
