/*
 * Defender scene references: spear, strike sampler and flame anchor.
 */
using UnityEngine;

public class ScurrierDefenderVisualReference : EnemyVisualReference
{
    public Transform m_Spear;
    public CollisionSampler m_PiercingStrikeCollider;
    public Transform m_FlameBase;
}
