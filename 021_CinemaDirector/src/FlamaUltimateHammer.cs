/*
 * A pooled hammer strike. After the hit delay it enables its collision sampler and hits each
 * HitableObject it touches, including those already overlapping and those that enter later. Damage
 * is gated by a cooldown field on the FlamaUltimate thrower, so all hammers from one thrower share
 * one cooldown.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaUltimateHammer : MonoBehaviour, IPoolableObject
{
    public CollisionSampler m_CollisionSampler;

    private FlamaUltimate m_Thrower;
    private FlamaUltimateData m_Data;
    private int m_Damage;

    public void Init(CharacterController aThrower, int aDamage, float aHitDelay, FlamaUltimateData aData)
    {
        // This cast throws if the thrower is some other CharacterController subtype.
        m_Thrower = (FlamaUltimate)aThrower;
        m_Damage = aDamage;
        m_Data = aData;
        StartCoroutine(DelayedHit(aHitDelay));
    }

    public void Kill()
    {
        // Stopping coroutines keeps a pending DelayedHit from enabling the sampler and subscribing
        // OnHit after the hammer has gone back to the pool.
        StopAllCoroutines();
        PlayingFX myFx = GetComponent<PlayingFX>();
        if (myFx != null)
        {
            myFx.AddToPool();
        }
    }

    public void OnEnterPool()
    {
        m_CollisionSampler.enabled = false;
        m_CollisionSampler.OnCollisionStart -= OnHit;
    }

    public void OnExitPool()
    {
        m_CollisionSampler.enabled = false;
    }

    private IEnumerator DelayedHit(float aHitDelay)
    {
        yield return new WaitForSeconds(aHitDelay);
        m_CollisionSampler.enabled = true;
        m_CollisionSampler.OnCollisionStart += OnHit;
        List<GameObject> hitGameObject = m_CollisionSampler.GetCollisions((int)m_CollisionSampler.m_LayerMask);
        for (int i = 0; i < hitGameObject.Count; ++i)
        {
            OnHit(hitGameObject[i]);
        }
    }

    private void OnHit(GameObject aOther)
    {
        HitableObject hitable = aOther.GetComponent<HitableObject>();
        if (hitable != null)
        {
            // When several objects are hit in the same frame, only the first gets damage, because
            // that hit resets the shared cooldown.
            if (m_Thrower.m_HammerDamageCooldown <= 0f)
            {
                m_Thrower.m_HammerDamageCooldown = m_Data.m_HammerDamageCooldown;
                hitable.ReceiveHit(new HitData(m_Damage, m_Thrower, null));
            }
        }
    }
}
