/*
 * Scene references for the guardian's attack collider and weapon visuals.
 */
using UnityEngine;

public class LavaGuardianVisualReference : EnemyVisualReference
{
    public CollisionSampler m_AttackCollider;
    public GameObject m_WeaponTrail;
    public GameObject m_WeaponGlow;
    public Transform m_MaceTranstorm;
}
