/*
 * Damage component on a pooled bird projectile. Init subscribes to the collision sampler, and
 * OnEnterPool unsubscribes and drops the hit list, so each pool cycle needs a fresh Init before
 * collisions are handled.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class BirdOutcomeProjectile : MonoBehaviour, IPoolableObject
{

    public CollisionSampler m_CollisionSampler;

    private BirdOutcomeData m_Data;
    private HitData m_HitData;
    private List<CharacterController> m_HittedEnemies;

    public void Init(BirdOutcomeData aData, HitData aHitData)
    {
        m_Data = aData;
        m_HitData = aHitData;
        m_HittedEnemies = new List<CharacterController>();
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        m_HittedEnemies.Clear();
        m_HittedEnemies = null;
    }

    public void OnExitPool()
    {
        
    }

    private void OnCollisionStart(GameObject aEnemy)
    {
        CharacterController controller = aEnemy.GetComponent<CharacterController>();
        // m_HittedEnemies limits each enemy to one hit per flight, however many collision starts
        // it produces.
        if (controller != null && controller.IsTargetable() && !m_HittedEnemies.Contains(controller))
        {
            m_HittedEnemies.Add(controller);

            MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_Data.m_ClawHitSFX, controller.Position, 0, 500);
            controller.ReceiveHit(m_HitData);
        }
    }
}
