/*
 * Scene anchors for the Ruina boss: staff tip, weapon effect and enemy spawn points.
 */
using UnityEngine;

public class RuinaVisualReference : ForbiddenEnemyVisualReference
{
    public Transform m_StaffExtremityTransform;
    public Transform m_WeaponFXTransform;
    /// <summary>
    /// Preallocated with four slots.
    /// </summary>
    public Transform[] m_EnemySpawnPos = new Transform[4];
}
