/*
 * A pooled boil that arms itself after a spawn delay and reports its first contact. PlayActivate
 * starts the boil's effect and the arming coroutine. Once the boil is armed, the first collision
 * the sampler reports returns the effect to the pool, disarms the sampler and raises
 * OnDetectEnemy, which the power uses to explode the boil.
 */
using System;
using UnityEngine;
using System.Collections;
using BelmeZa;

public class BadBoilsElement : UnityBehaviour, IPoolableObject
{
	/// <summary>
	/// StartCoroutine and StopCoroutine take the coroutine by this name, so a new activation first
	/// cancels one still running.
	/// </summary>
	private const string DO_ACTIVATE_ID = "DoActivate";
	
	public CollisionSampler m_CollisionSampler;
	public SphereCollider m_Collider;
	
	private PlayingFX m_ElementFX;
	private BadBoilsData m_TypedData;
	
	public event Action<BadBoilsElement> OnDetectEnemy;
	
	public void Init(BadBoilsData a_TypedData)
	{
		m_TypedData = a_TypedData;
	}
	
	public void PlayActivate()
	{
		m_ElementFX = MonoSingleton<FXManager>.Instance.PlayFX(m_TypedData.m_ElementFx, gameObject.transform.position, Vector3.forward, 0f, "Power", -1f, false, false);
		StopCoroutine(DO_ACTIVATE_ID);
		
		StartCoroutine(DO_ACTIVATE_ID);
	}
	
	private IEnumerator DoActivate()
	{
		m_Collider.enabled = false;
		
		// Counts frame time until the spawn duration passes; the collider stays off meanwhile, so
		// nothing triggers while the boil emerges.
		float j_Time = 0;
		while (j_Time < m_TypedData.m_ElementSpawnDuration)
		{
			j_Time += Time.deltaTime;
			yield return 0;
		}
		
		m_CollisionSampler.enabled = true;
		m_Collider.enabled = true;
		
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
	}
	
	public void OnEnterPool ()
	{
		m_Collider.enabled = false;
		m_CollisionSampler.enabled = false;
	}

	public void OnExitPool ()
	{
		m_Collider.enabled = false;
		m_CollisionSampler.enabled = false;
	}
	
	private void OnCollisionStart(GameObject a_Collider)
	{
		// Unsubscribed first, so a boil handles at most one collision per arming.
		m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
		
		// A disarmed sampler, as during spawning or after pooling, ends here without raising the
		// event.
		if (!m_CollisionSampler.enabled)
		{
			return;
		}
		
		if (m_ElementFX != null)
		{
			m_ElementFX.AddToPool();
			m_ElementFX = null;
		}
		
		m_CollisionSampler.enabled = false;
		
		if (OnDetectEnemy != null)
		{	
			OnDetectEnemy(this);
		}
	}
	
	public void PoolAll()
	{
		if (m_ElementFX != null)
		{
			m_ElementFX.AddToPool();
			m_ElementFX = null;
		}
	}
	
	public void StopAll()
	{	
		StopCoroutine(DO_ACTIVATE_ID);
	}
	
	public void ForceExplosion()
	{
		// Reuses the collision path with no collider; the argument is never read.
		OnCollisionStart(null);
	}
}
