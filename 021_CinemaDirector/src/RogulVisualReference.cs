/*
 * Adds a projectile launch point to the enemy's visual reference.
 */
using UnityEngine;
using BelmeZa;

public class RogulVisualReference : ForbiddenEnemyVisualReference {
    public Transform m_ProjectileLaunchPosition;
}
