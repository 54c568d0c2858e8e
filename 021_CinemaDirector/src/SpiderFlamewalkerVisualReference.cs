/*
 * Flamewalker anchors: the melee hit sampler and the flame base carrying its fire effects.
 */
using UnityEngine;

public class SpiderFlamewalkerVisualReference : EnemyVisualReference
{
    public CollisionSampler             m_AttackCollision;

    public Transform                    m_FlameBase;
}
