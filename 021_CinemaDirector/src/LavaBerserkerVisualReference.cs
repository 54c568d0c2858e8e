/*
 * Exposes the sword collision sampler that the berserker uses for range checks and hits.
 */
using UnityEngine;

public class LavaBerserkerVisualReference : EnemyVisualReference
{
    public CollisionSampler m_AttackSampler;
}
