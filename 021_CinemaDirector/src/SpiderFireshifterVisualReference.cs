/*
 * Fire spider anchors: where its body fire sits and where fireballs spawn.
 */
using UnityEngine;

public class SpiderFireshifterVisualReference : EnemyVisualReference
{
    public Transform                            m_FireTransform;
    public Transform                            m_ProjectileTransform;
}
