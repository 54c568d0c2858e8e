/*
 * Pooled bomb that can be launched with a velocity and reports its first ground contact.
 * OnExitPool only caches the rigidbody. Init sets the velocity and subscribes to the collision
 * sampler, so Init must follow OnExitPool. OnEnterPool unsubscribes and zeroes the velocities, so
 * a pooled bomb stays silent and starts at rest.
 */
using UnityEngine;
using System;
using BelmeZa;

public class ExplosionConjurationBomb : MonoBehaviour, IPoolableObject
{
    public CollisionSampler m_Sampler;

    Rigidbody m_RigidBody;

    #region Public Functions

    public void Init(Vector3 aVelocity)
    {
        m_RigidBody.velocity = aVelocity;
        m_Sampler.OnCollisionStart += OnEnterCollision;
    }

    void OnEnterCollision(GameObject aOther)
    {
        // Only ground-layer contacts raise OnGroundTouched, and nothing is raised when there are
        // no subscribers.
        if (aOther.layer == LayerConstants.GROUND)
        {
            if (OnGroundTouched != null)
            {
                OnGroundTouched(this);
            }
        }
    }

    public void OnEnterPool()
    {
        m_Sampler.OnCollisionStart -= OnEnterCollision;

        m_RigidBody.velocity = Vector3.zero;
        m_RigidBody.angularVelocity = Vector3.zero;
    }

    public void OnExitPool()
    {
        m_RigidBody = GetComponent<Rigidbody>();
    }

    public event System.Action<ExplosionConjurationBomb> OnGroundTouched;

    #endregion
}
