/*
 * Claw collision sampler, trail anchor points and impact transform for the beetle's attack.
 */
using UnityEngine;

public class LavaBeetleVisualReference : EnemyVisualReference
{
    public CollisionSampler ClawCollisionSampler;

    public Transform[] ClawTrailStartList;

    public Transform[] ClawTrailEndList;

    public Transform ClawImpact;
}
