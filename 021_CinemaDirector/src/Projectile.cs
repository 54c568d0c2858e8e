/*
 * Base class for pooled projectiles. Leaving the pool enables the collision sampler, subscribes to
 * its collision starts and remembers its layer mask. Entering the pool reverses this and restores
 * that mask, so an InitLayerMask change lasts for one use only. Each collision start is passed to
 * the subclass's OnHit as a Collider.
 */
using System;
using UnityEngine;
using BelmeZa;

public abstract class Projectile : MonoBehaviour, IPoolableObject, ICollisionSamplable
{
	public event Action<GameObject> OnDisabled;

	protected int mLayerMask = 0;
	protected bool m_HasBounced;
	protected LayerMask m_InitLayerMask;

	public CollisionSampler m_CollisionSampler;

	public virtual void InitLayerMask( bool aIsThrowerAlly )
	{
		// Only ally throwers get the enemy and ground mask; other throwers keep the sampler's
		// current mask.
		if( m_CollisionSampler != null && aIsThrowerAlly )
		{
			m_CollisionSampler.m_LayerMask = 1<<LayerConstants.ENEMY | 1<<LayerConstants.GROUND;
		}
	}


	public abstract void Kill();
	public virtual void Bounce( Vector3 aDirection )
	{
		GetComponent<Rigidbody>().velocity = aDirection * GetComponent<Rigidbody>().velocity.magnitude;
		m_HasBounced = true;
	}

	#region IPoolableObject
	public virtual void OnEnterPool ()
	{
		mLayerMask = 0;
		m_CollisionSampler.enabled = false;
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		m_CollisionSampler.m_LayerMask = m_InitLayerMask;
	}

	public virtual void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
		m_InitLayerMask = m_CollisionSampler.m_LayerMask;
	}
	#endregion

	private void OnCollisionStart(GameObject aOther)
	{
		OnHit(aOther.GetComponent<Collider>());
	}
    protected abstract void OnHit(Collider aOther);

	private void OnDisable()
	{
		if( OnDisabled != null )
		{
			OnDisabled(this.gameObject);
		}
	}

	protected virtual void PushBack(float aPushbackMultiplier, Rigidbody aTarget, Vector3 aDirection, bool aRandomDirection = false)
	{
		if (aRandomDirection)
		{
			// Integer x and z from -100 to 99 give a random horizontal direction.
			aDirection = new Vector3( UnityEngine.Random.Range(-100,100), 0, UnityEngine.Random.Range(-100,100));
			aDirection.Normalize();
		}

		aTarget.AddForce(aDirection * aPushbackMultiplier, ForceMode.Impulse);
	}
	

	/// <summary>
	/// Gives the launch velocity that reaches aTarget at aAngle degrees. Example: 10 m away on flat
	/// ground at 45° with g 9.81 gives dist 10 and v = sqrt(10·9.81/sin 90°) ≈ 9.9, along a
	/// direction rising 1 per 1 horizontally.
	/// </summary>
	protected Vector3 BallisticVel(Vector3 aTarget, Vector3 aFrom, float aAngle = 75)
	{
		Vector3 dir = aTarget - aFrom;
		float height = dir.y;
		dir.y = 0;
		float dist = dir.magnitude;
		float a = aAngle * Mathf.Deg2Rad;
		dir.y = dist * Mathf.Tan(a);
		dist += height / Mathf.Tan(a);
		Vector3 gravity = GetGravity();
		float vel = Mathf.Sqrt(Mathf.Abs(dist) * gravity.magnitude / Mathf.Sin(2 * a));
		return vel * dir.normalized;
	}
	
	public virtual Vector3 GetGravity()
	{
		// FakeGravity Strength is added to y, so a positive value weakens downward gravity.
		Vector3 gravity = Physics.gravity;
		FakeGravity aFakeGravity = GetComponent<FakeGravity>();
		if (aFakeGravity != null)
		{
			gravity.y += aFakeGravity.Strength;
		}
		return gravity;
	}

}
