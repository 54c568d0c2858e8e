/*
 * Anchor where the fire decoy's explosion effect is played.
 */
using UnityEngine;

public class SpiderFireshifterDecoyVisualReference : EnemyVisualReference
{
    public Transform                            m_ExplosionTransform;
}
