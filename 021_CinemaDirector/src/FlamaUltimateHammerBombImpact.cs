/*
 * Explosion damage for the hammer bomb. On the frame after Init, it asks its sampler for objects
 * on the knight layer and hits each HitableObject among them once with the stored damage. It
 * neither subscribes to later collisions nor uses a cooldown, so each Init deals one round of
 * hits.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaUltimateHammerBombImpact : MonoBehaviour, IPoolableObject
{
    public CollisionSampler m_CollisionSampler;
    public SphereCollider m_Collider; 

    private CharacterController m_Thrower;
    private int m_Damage;


    public void Init(CharacterController aThrower, int aDamage)
    {
        m_Thrower = aThrower;
        m_Damage = aDamage;
        StartCoroutine(Impact());
    }

    public void OnEnterPool()
    {
    }

    public void OnExitPool()
    {
    }

    private IEnumerator Impact()
    {
        yield return null; // Wait 1 frame
        List<GameObject> collisionList = m_CollisionSampler.GetCollisions(LayerMaskConstants.KNIGHT);
        for (int i = 0; i < collisionList.Count; ++i)
        {
            OnHit(collisionList[i]);
        }
    }

    private void OnHit(GameObject aOther)
    {
        HitableObject hitable = aOther.GetComponent<HitableObject>();
        if (hitable != null)
        {
            // m_Damage is already an int, so rounding leaves it unchanged.
            int finalDamage = Mathf.RoundToInt(m_Damage);
            hitable.ReceiveHit(new HitData(finalDamage, m_Thrower, null));
        }
    }

    public void Kill()
    {
        PlayingFX myFx = GetComponent<PlayingFX>();
        if (myFx != null)
        {
            myFx.AddToPool();
            myFx = null;
        }
    }
}
