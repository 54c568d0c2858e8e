/*
 * Damage-contact and attack-distance samplers the spider guard tests its target against.
 */
using UnityEngine;

public class SpiderGuardVisualReference : EnemyVisualReference
{
    public CollisionSampler mDamageCollisionSampler;
    public CollisionSampler mDistanceCollisionSampler;
}
