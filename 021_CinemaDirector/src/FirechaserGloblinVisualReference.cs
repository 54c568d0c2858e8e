/*
 * Holds the collision sampler FirechaserGloblin uses both to detect contact and to apply its melee
 * hit.
 */
using UnityEngine;

public class FirechaserGloblinVisualReference : EnemyVisualReference
{
	public CollisionSampler CollisionSampler;
}
