/*
 * Extends the enemy visual reference with anchor transforms for effects and impacts and a wall
 * collision sampler; it has no behavior.
 */
using UnityEngine;
using BelmeZa;

public class MoldronVehicleVisualReference : EnemyVisualReference
{
    public Transform m_ExhaustTransform;

    public CollisionSampler m_WallsCollisionSampler;

    public Transform m_MineLauncher1;
    public Transform m_MineLauncher2;
    public Transform m_LeftHammerImpacPos;
    public Transform m_RightHammerImpacPos;
    public Transform m_MiddleImpactPos;
    public Transform m_PhaseChangeTransform;
}
