/*
 * Warrior scene references: the trail anchor, the attack trail and glow objects, and samplers for
 * melee reach, chase distance and whirlwind hits.
 */
using UnityEngine;

public class ScurrierWarriorVisualReference : EnemyVisualReference {
    public Transform mWhirlwindTrailPos;

    public GameObject m_AttackTrail;
    public GameObject m_AttackGlow;

    public CollisionSampler mMeleeAttackCollisionSampler;
    public CollisionSampler mDistanceCollisionSampler;
    public CollisionSampler mWhirlwindCollisionSampler;
}
