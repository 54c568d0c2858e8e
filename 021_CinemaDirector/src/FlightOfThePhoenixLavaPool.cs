/*
 * Lava hit zone that reports enemies standing in it, at most once per cooldown each. Init resets
 * the cooldown list and starts a coroutine. The coroutine enables the sampler and scans at once,
 * then rescans every update interval and counts cooldowns down each frame. A scan raises
 * OnCollisionDetected with the enemies not cooling down, and each of them gets a fresh cooldown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// FlightOfThePhoenix lava pool
/// 
/// -----How to use-----
/// Its is part of the FX EFX.FLIGHT_OF_THE_PHOENIX
/// </summary>
public class FlightOfThePhoenixLavaPool : MonoBehaviour, IPoolableObject
{
    /// <summary>
    /// Pairs a target with the seconds left before it can be reported again.
    /// </summary>
    private class TargetCooldown
    {
        public GameObject m_Target;
        public float m_Cooldown;

        public TargetCooldown(GameObject a_Target, float a_Cooldown)
        {
            m_Target = a_Target;
            m_Cooldown = a_Cooldown;
        }
    }

    /// <summary>
    /// Receives the newly reported enemies, and is raised even when the list is empty.
    /// </summary>
    public event Action<List<GameObject>> OnCollisionDetected;

    private const string WAIT_BEFORE_APPLYING_HIT = "WaitBeforeApplyingHit";

    public CollisionSampler m_CollisionSampler;
    private List<TargetCooldown> m_CooldownList;
    private float m_UpdateInterval;
    private float m_Cooldown;

    public void Init(float a_Cooldown, float a_UpdateInterval)
    {
        m_CooldownList = new List<TargetCooldown>();
        m_Cooldown = a_Cooldown;
        m_UpdateInterval = a_UpdateInterval;

        StopCoroutine(WAIT_BEFORE_APPLYING_HIT);
        StartCoroutine(WAIT_BEFORE_APPLYING_HIT);
    }

    private IEnumerator WaitBeforeApplyingHit()
    {
        float deltaTime = 0.0f;
        float time = 0.0f;
        m_CollisionSampler.enabled = true;
        ManageNewTarget();

        while(true)
        {
            deltaTime = Time.deltaTime;
            time += deltaTime;
            // The strict comparison and the reset to zero drop any overshoot, so at 60 fps a 0.25
            // interval rescans about every 16 frames.
            if (time > m_UpdateInterval)
            {
                ManageNewTarget();
                time = 0.0f;
            }

            ManageCooldown(deltaTime);

            yield return 0;
        }
    }

    private static bool RemoveReadyTarget(TargetCooldown a_TargetCooldown)
    {
        return a_TargetCooldown.m_Cooldown <= 0.0f;
    }

    private void ManageNewTarget()
    {
        List<GameObject> collisionList = new List<GameObject>();
        List<GameObject> collisions = m_CollisionSampler.GetCollisions(LayerMaskConstants.ENEMY);

        int collisionCount = collisions.Count;
        int cooldownCount = m_CooldownList.Count;
        bool valide = true;
        for (int i = 0; i < collisionCount; ++i)
        {
            // With no cooldowns running, every sampled enemy is reported.
            if (cooldownCount == 0)
            {
                collisionList.Add(collisions[i]);
            }
            else
            {
                valide = true;
                for (int j = 0; j < cooldownCount; ++j)
                {
                    // A match means the target is still cooling down and is left out.
                    if (m_CooldownList[j].m_Target == collisions[i])
                    {
                        valide = false;
                    }
                }

                if (valide && !collisionList.Contains(collisions[i]))
                {
                    collisionList.Add(collisions[i]);
                }
            }
        }

        int collisionListCount = collisionList.Count;
        for (int i = 0; i < collisionListCount; ++i)
        {
            // Example: with cooldown 1.0 and interval 0.25, an enemy that stays in the pool is
            // reported at once, then at the first rescan after its cooldown runs out.
            TargetCooldown newTargetCooldown = new TargetCooldown(collisionList[i], m_Cooldown);
            m_CooldownList.Add(newTargetCooldown);
        }

        if (OnCollisionDetected != null)
        {
            OnCollisionDetected(collisionList);
        }
    }

    private void ManageCooldown(float a_DeltaTime)
    {
        // All cooldowns are decremented first, then those at or below zero are removed together.
        for (int i = m_CooldownList.Count, j = 0; j < i; ++j)
        {
            m_CooldownList[j].m_Cooldown -= a_DeltaTime;
        }

        m_CooldownList.RemoveAll(RemoveReadyTarget);
    }

    public void OnEnterPool()
    {
        StopAll();
        m_CollisionSampler.enabled = false;
        // m_CooldownList is created in Init, which has to run before this.
        m_CooldownList.Clear();
    }
    public void OnExitPool()
    {
        m_CollisionSampler.enabled = false;
    }

    /// <summary>
    /// Stops only the scanning coroutine, and leaves the sampler as it is.
    /// </summary>
    public void StopAll()
    {
        StopCoroutine(WAIT_BEFORE_APPLYING_HIT);
    }
}
