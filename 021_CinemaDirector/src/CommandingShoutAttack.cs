/*
 * Pooled component on the shout attack effect that turns its collider, collision sampler and
 * effect zone on and off together. Both pool entry and pool exit turn them off, so a pooled copy
 * stays inert until CommandingShoutPower.Attack enables it.
 */
using BelmeZa;
using UnityEngine;


public class CommandingShoutAttack : UnityBehaviour, IPoolableObject 
{
    public CollisionSampler     m_CollisionSampler;
    public Collider             m_CapsuleCollider;
    public EffectZone           m_EffectZone;

    public void EnableCollision( bool a_IsEnable )
    {
        m_CapsuleCollider.enabled = a_IsEnable;
        m_CollisionSampler.enabled = a_IsEnable;
        m_EffectZone.enabled = a_IsEnable;
    }

    public void OnEnterPool()
    {
        EnableCollision( false );
    }

    public void OnExitPool()
    {
        EnableCollision( false );
    }
}
