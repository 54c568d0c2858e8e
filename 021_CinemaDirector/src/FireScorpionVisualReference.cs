/*
 * Fire scorpion anchors: beam eye, claws, bomb spawn point, claw hit sampler.
 */
using UnityEngine;

public class FireScorpionVisualReference : EnemyVisualReference
{
	public Transform Eye;
	public Transform Claws;
	public GameObject TailBomb;
	public CollisionSampler ClawCollisionSampler;
}
