/*
 * A pooled zone whose collision sampler and collider are switched together; both pool transitions
 * disable them, so the owner has to call EnableCollider(true) after spawning.
 */
using BelmeZa;
using UnityEngine;

public class SpaceBehaviorEffectZone : UnityBehaviour, IPoolableObject 
{
	public CollisionSampler m_CollisionSampler = null;
	public Collider m_CollisionCollider = null;
	
	public void EnableCollider(bool a_IsEnable)
	{
		m_CollisionSampler.enabled = a_IsEnable;
		m_CollisionCollider.enabled = a_IsEnable;
	}
	
	public void OnEnterPool()
	{
		EnableCollider(false);
	}
	
	public void OnExitPool()
	{
		EnableCollider(false);
	}
}
