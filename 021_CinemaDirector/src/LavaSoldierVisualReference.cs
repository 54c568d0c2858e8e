/*
 * Holds the soldier's attack sampler and weapon visuals, and drops those references on destroy
 * before the base cleanup.
 */
using UnityEngine;

public class LavaSoldierVisualReference : EnemyVisualReference
{
    public CollisionSampler AttackHitSampler;
    public GameObject m_WeaponTrail;
    public GameObject m_WeaponGlow;

    protected override void OnDestroy()
    {
        AttackHitSampler = null;
        m_WeaponTrail = null;
        m_WeaponGlow = null;

        base.OnDestroy();
    }
}
