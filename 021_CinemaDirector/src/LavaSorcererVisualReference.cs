/*
 * Scene references for the sorcerer's distance sampler and projectile spawn point.
 */
using UnityEngine;

public class LavaSorcererVisualReference : EnemyVisualReference 
{
    public CollisionSampler mDistanceCollisionSampler;
    public Transform mProjectileSpawn;
}
