/*
 * Scene references used by Grimroc: smash hitbox, rock hand point and shield.
 */
using UnityEngine;

public class GrimrocVisualReference : ForbiddenEnemyVisualReference
{
    public BoxCollider m_SmashBoxCollider;
    public Transform m_HurlRockTransform;
    public GameObject m_ShieldGO;
}
