/*
 * Exposes the staff and projectile-anchor transforms for Jestro's visuals. JestroClone spawns its
 * projectile at ProjectileTransform.
 */
using UnityEngine;

public class JestroVisualReference : EnemyVisualReference
{
    public Transform StaffTransform;
    public Transform ProjectileTransform;
}
