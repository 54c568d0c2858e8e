/*
 * Adds Reex's Bam Bam and Brother Football colliders and weapon transform to the enemy visual
 * references.
 */
using UnityEngine;

public class ReexVisualReference : ForbiddenEnemyVisualReference
{
    public BoxCollider      m_BambamCollider;
    public SphereCollider   m_BrotherFootballCollider;
    public Transform        m_WeaponTransform;
}
