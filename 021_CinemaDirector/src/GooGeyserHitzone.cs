/*
 * Pooled geyser hitzone whose collider and collision sampler are switched together; entering and
 * leaving the pool both disable them, so the owner must enable collision explicitly.
 */
using UnityEngine;

using BelmeZa;

public class GooGeyserHitzone : UnityBehaviour, IPoolableObject
{
    public CollisionSampler m_CollisionSampler;
    public Collider         m_Collider;

    public void OnEnterPool()
    {
        IsCollisionEnabled(false);
    }

    public void OnExitPool()
    {
        IsCollisionEnabled(false);
    }

    public void IsCollisionEnabled(bool a_IsCollisionEnabled)
    {
        m_CollisionSampler.enabled = a_IsCollisionEnabled;
        m_Collider.enabled = a_IsCollisionEnabled;
    }
}
