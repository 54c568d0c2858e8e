/*
 * A pooled projectile thrown on a ballistic arc from an origin to a target point. When it touches
 * an enemy or ground collider, it reports its position to the optional OnHitGroundOrEnemy
 * listener, then stops its body and returns its effect to the pool.
 */
using System;
using UnityEngine;
using BelmeZa;

public class RavagingRotAppleProjectile : Projectile, IPoolableObject
{
    public Action<RavagingRotAppleProjectile, Vector3> OnHitGroundOrEnemy;
    public Rigidbody m_Body;

    public void Init(Vector3 aOrigin, Vector3 aTargetPos)
    {
        m_Body.isKinematic = false;
        // The body is made non-kinematic before the velocity is set, so the physics engine moves
        // it along the computed arc.
        m_Body.velocity = BallisticVel(aTargetPos, aOrigin);
    }

    protected override void OnHit(Collider aOther)
    {
        int colliderLayer = aOther.gameObject.layer;

        if (colliderLayer == LayerConstants.ENEMY || colliderLayer == LayerConstants.GROUND)
        {
            if (OnHitGroundOrEnemy != null)
            {
                OnHitGroundOrEnemy(this, transform.position);
            }
            Kill();
        }
    }

    public override void Kill()
    {
        // With no body assigned, Kill does nothing, including returning to the pool.
        if (m_Body != null)
        {
            m_Body.velocity = Vector3.zero;
            m_Body.angularVelocity = Vector3.zero;
            // Left kinematic and motionless so a pooled instance stays still until Init launches
            // it again.
            m_Body.isKinematic = true;

           PlayingFX fx = this.GetComponent<PlayingFX>();
            if(fx)
            {
                fx.AddToPool();   
            }
        }
    }
}
