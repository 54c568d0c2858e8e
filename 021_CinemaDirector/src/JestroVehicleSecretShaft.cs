/*
 * Sliding shaft moved by its rigidbody. Init aims it at a target and enables Update.
 * MoveToMaxDistance sets a horizontal velocity once and arms a check that zeroes it once the shaft
 * is more than m_MaxDistance from the spawn. ResetShaft returns it to the spawn, facing the
 * target.
 */
using System;
using BelmeZa;
using UnityEngine;

public class JestroVehicleSecretShaft : MonoBehaviour
{
    public Rigidbody m_Rigidbody;
    public Collider m_ShaftCollider;

    public float m_ShaftMovementSpeed = 50.0f;
    public float m_MaxDistance = 15.0f;
    
    private Transform m_Spawn;
    private Transform m_LookAt;
    private bool m_Initialized;
    private bool m_CheckMaxDistance;

    public void Init(Transform aSpawn, Transform aLookAt)
    {
        transform.LookAt(aLookAt);
        m_Spawn = aSpawn;
        m_LookAt = aLookAt;
        m_Initialized = true;
    }

    private void Update()
    {
        if (!m_Initialized) return;
        
        CheckMaxDistance();
    }
    
    public void MoveToMaxDistance()
    {
        MoveSecretShaftForwards(m_ShaftMovementSpeed);
        m_CheckMaxDistance = true;
    }

    private void MoveSecretShaftForwards(float aSpeed)
    {
        // Forward is flattened and renormalized so the push stays horizontal even if LookAt tilted
        // the shaft.
        Vector3 flattenForward = transform.forward;
        flattenForward.y = 0;
        flattenForward.Normalize();
        
        // Speed is scaled by the fixed timestep, so 50 with a 0.02 step gives 1 unit per second.
        // The current vertical velocity is kept so gravity still acts.
        Vector3 bestThrowSpeed = flattenForward * aSpeed * Time.fixedDeltaTime;
        bestThrowSpeed.y = m_Rigidbody.velocity.y;
        m_Rigidbody.velocity = bestThrowSpeed;
    }

    public void CheckMaxDistance()
    {
        if (!m_CheckMaxDistance) return;
        if (Vector3.Distance(transform.position, m_Spawn.position) > m_MaxDistance)
        {
            ResetVelocity();
            m_CheckMaxDistance = false;
        }
    }
    
    public void ResetShaft()
    {
        ResetVelocity();
        m_CheckMaxDistance = false;
        transform.position = m_Spawn.position;
        transform.LookAt(m_LookAt);
    }

    private void ResetVelocity()
    {
        m_Rigidbody.velocity = Vector3.zero;
    }
}
