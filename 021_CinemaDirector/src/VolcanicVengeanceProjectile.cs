/*
 * A pooled projectile thrown on a ballistic arc that reports its landing once. Init makes the body
 * dynamic, sets the launch velocity from the target and the data's angle, and sets the sampler's
 * mask. A hit on an enemy, ground or knight layer raises OnHitGroundOrEnemy; Kill then stops the
 * body and returns it to the pool.
 */
using UnityEngine;
using System;

public class VolcanicVengeanceProjectile : Projectile
{
    public Rigidbody m_Rigidbody;

    public Action<VolcanicVengeanceProjectile> OnHitGroundOrEnemy;

    public void Init(VolcanicVengeanceData aData, Vector3 aOrigin, Vector3 aTargetPos, int aLayerMask)
    {
        m_Data = aData;

        m_Rigidbody.isKinematic = false;
        m_Rigidbody.velocity = BallisticVel(aTargetPos, aOrigin, m_Data.m_ProjectileAngle);
        GetComponent<CollisionSampler>().m_LayerMask = aLayerMask;
    }

	protected override void OnHit(Collider aOther)
	{
        if(aOther.gameObject.layer == LayerConstants.ENEMY || aOther.gameObject.layer == LayerConstants.GROUND || aOther.gameObject.layer == LayerConstants.KNIGHT)
        {
            if(OnHitGroundOrEnemy != null)
            {
                OnHitGroundOrEnemy(this);
            }
            Kill();
        }
	}

    public override void Kill()
    {
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        m_Rigidbody.isKinematic = true;

        PlayingFX playingFx = GetComponent<PlayingFX>();
        if(playingFx)
        {
            playingFx.AddToPool();
            playingFx = null;
        }
    }

    private VolcanicVengeanceData m_Data;
}
