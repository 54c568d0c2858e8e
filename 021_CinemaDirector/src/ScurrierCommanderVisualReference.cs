/*
 * Commander scene references: the melee hit sampler and the aura transform.
 */
using UnityEngine;

public class ScurrierCommanderVisualReference : EnemyVisualReference
{
    public CollisionSampler m_MeleeAttackCollisionSampler;
    public Transform m_Aura;
}
