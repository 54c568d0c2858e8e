/*
 * Places a landed fire trap that waits to be set off, either by a collision or when its
 * auto-explode delay runs out. It then spawns a fire-column effect on the ground beneath it, which
 * carries a FlamaFireHammer hitbox, and hides itself. When that column returns to its pool, the
 * trap pools itself. Kill tears down both at once.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaFireTrapImpact : MonoBehaviour, IPoolableObject
{
	private const float FIRECOL_DURATION = 1.5f;
	
	public CollisionSampler m_CollisionSampler;
	
	private CharacterController m_Thrower;
	
	private RData m_FireColumnRData;
	
	private float m_AutoExplodeDelay;
	
	private int m_Damage;
	
	private PlayingFX m_FireHammerFX;
	
	public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aFireColumnRData)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		m_AutoExplodeDelay = aAutoExplodeDelay;
		m_FireColumnRData = aFireColumnRData;
		// Starts the timer during Init, so each trap goes off by itself after m_AutoExplodeDelay
		// seconds even if nothing touches it.
		StartCoroutine(WaitAutoExplode());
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
	
	private IEnumerator WaitAutoExplode()
	{
		yield return new WaitForSeconds(m_AutoExplodeDelay);
		// Passes null because OnHit never reads its collider argument.
		OnHit(null);
		yield break;
	}
	
	private void OnHit(Collider aOther)
	{
		StopCoroutine(WaitAutoExplode());
		CreateFireHammer();
		// Deactivating hides the trap while the column plays and also halts its coroutines, which
		// ends any pending auto-explode timer. The trap stays out of the pool until
		// OnHammerReturnedToPool runs.
		base.gameObject.SetActive(false);
	}
	
	private void CreateFireHammer()
	{
		RaycastHit raycastHit;
		Ray ray = new Ray(base.transform.position + Vector3.up, -Vector3.up);
		// The column is placed on the terrain found below the trap; with no ground, the
		// trap stays hidden.
		if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
		{
			m_FireHammerFX = MonoSingleton<FXManager>.Instance.PlayFX(m_FireColumnRData, raycastHit.point, Vector3.forward, FIRECOL_DURATION, "CombatSpecific", -1f, false, false);
			// Subscribes so the trap learns when the column has finished and can return itself to
			// the pool then.
			m_FireHammerFX.OnAddedToPool += OnHammerReturnedToPool;
			m_FireHammerFX.GetComponent<FlamaFireHammer>().Init(m_Thrower, m_Damage);
			MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireTrap_Explode_SFX", m_FireHammerFX.transform, 1f, 0f, 0f);
		}
	}
	
	private void OnHammerReturnedToPool(PlayingFX aHammerFX)
	{
		aHammerFX.OnAddedToPool -= OnHammerReturnedToPool;
		if (m_FireHammerFX == aHammerFX)
		{
			m_FireHammerFX = null;
		}
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			// Reactivates the object first, since OnHit left it inactive. Kill does the same
			// before pooling.
			base.gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	public void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			base.gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
		// Kill also pools a live column early. It unsubscribes first so OnHammerReturnedToPool
		// does not run and pool this trap a second time.
		if (m_FireHammerFX != null)
		{
			m_FireHammerFX.OnAddedToPool -= OnHammerReturnedToPool;
			m_FireHammerFX.AddToPool();
			m_FireHammerFX = null;
		}
	}
}
