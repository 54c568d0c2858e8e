/*
 * Scene references the bladedancer uses for its combo hit and for attaching its weapon and
 * movement trails.
 */
using UnityEngine;


public class LavaBladedancerVisualReference : EnemyVisualReference
{
    public CollisionSampler m_MeleeAttackCollisionSampler;
    public Transform[] m_WeaponBone;
    public Transform m_ChestBone;
}
