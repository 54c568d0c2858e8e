/*
 * Provides a pooled damage hitbox. While it is out of the pool, its CollisionSampler is enabled
 * and subscribed. Each collision start deals the stored damage, credited to the thrower, to any
 * HitableObject touched.
 */
using BelmeZa;
using UnityEngine;

public class FlamaFireHammer : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_CollisionSampler;
	
	private CharacterController m_Thrower;
	
	private int m_Damage;
	
	public void Init(CharacterController aThrower, int aDamage)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
	}
	
	public void OnEnterPool()
	{
		m_CollisionSampler.enabled = false;
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
	}
	
	public void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
	}
	
	private void OnCollisionStart(GameObject aOther)
	{
		OnHit(aOther.GetComponent<Collider>());
	}
	
	private void OnHit(Collider aOther)
	{
		HitableObject hitable = aOther.GetComponent<HitableObject>();
		if (hitable != null)
		{
			// Keeps no list of targets already hit, so every new collision start deals damage
			// again.
			hitable.ReceiveHit(new HitData(m_Damage, m_Thrower));
		}
	}
}
