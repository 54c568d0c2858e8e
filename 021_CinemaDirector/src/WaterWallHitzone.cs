/*
 * A pooled component that switches a wave's collision sampler and collider together; both pool
 * hooks switch them off, so collisions run only after IsColliderEnabled(true).
 */
using UnityEngine;

using BelmeZa;


public class WaterWallHitzone : UnityBehaviour, IPoolableObject
{

    public CollisionSampler m_CollisionSampler;
    public Collider m_Collider;

    public void OnEnterPool()
    {
        IsColliderEnabled(false);
    }

    public void OnExitPool()
    {
        IsColliderEnabled(false);
    }

    public void IsColliderEnabled(bool a_IsColliderEnabled)
    {
        m_CollisionSampler.enabled = a_IsColliderEnabled;
        m_Collider.enabled = a_IsColliderEnabled;
    }
}
