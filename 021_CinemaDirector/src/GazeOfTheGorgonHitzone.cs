/*
 * Switches a hitzone's collider and collision sampler on and off together. Both are off on pool
 * entry and on pool exit, and come on only when Init is called, after the power has hooked its
 * collision handler.
 */
using System;
using UnityEngine;
using BelmeZa;

public class GazeOfTheGorgonHitzone : UnityBehaviour, IPoolableObject
{
    public Collider m_Collider;
    public CollisionSampler m_CollisionSampler;

    public void Init()
    {
        this.CollisionEnabled(true);
    }

    public void OnEnterPool()
    {
        this.CollisionEnabled(false);
    }

    public void OnExitPool()
    {
        this.CollisionEnabled(false);
    }

    private void CollisionEnabled(Boolean a_IsCollisionEnabled)
    {
        this.m_CollisionSampler.enabled = a_IsCollisionEnabled;
        this.m_Collider.enabled = a_IsCollisionEnabled;
    }
}
