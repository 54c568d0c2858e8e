/*
 * Lobs a projectile that lands a fire trap. Init stores the damage, timing and effect handles and
 * starts a fail-safe watch. Shoot sets a velocity meant to reach the target in VELOCITY_SPEED
 * seconds under the FakeGravity strength. On hit it places a FlamaFireTrapImpact on the ground
 * below and hides itself, staying unpooled until that trap returns to its pool. Kill pools the
 * projectile and kills the trap.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaFiretrap : Projectile
{
	private const float VELOCITY_SPEED = 2f;
	
	private CharacterController m_Thrower;
	
	private int m_Damage;
	
	private float m_AutoExplodeDelay;
	
	private RData m_TrapRData;
	
	private RData m_FireColumnRData;
	
	private PlayingFX m_FireTrap;
	
	public void Init(CharacterController aThrower, int aDamage, float aAutoExplodeDelay, RData aTrapRData, RData aFireColumnRData)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		m_AutoExplodeDelay = aAutoExplodeDelay;
		m_TrapRData = aTrapRData;
		m_FireColumnRData = aFireColumnRData;
		base.gameObject.SetActive(true);
		// Starts the coroutine by name so the string form of StopCoroutine can stop it later in
		// Kill and OnTrapReturnedToPool.
		StartCoroutine("FailSafeKill");
	}
	
	public void Shoot(Vector3 aTarget, Vector3 aFrom)
	{
		GetComponent<Rigidbody>().velocity = CalculateVelocity(aTarget, aFrom, VELOCITY_SPEED);
	}
	
	/// <summary>
	/// Horizontal speed is the ground distance divided by the flight time, and the vertical speed
	/// is offset.y / a_Time plus half of gravity × a_Time, where gravity is the Strength negated.
	/// For example, an offset of (3, 2, 4) with a time of 2 gives a horizontal velocity of (1.5, 0,
	/// 2); with a Strength of 1, y = 1 + 0.5 × (−1) × 2 = 0.
	/// </summary>
	private Vector3 CalculateVelocity(Vector3 a_Target, Vector3 a_Origin, float a_Time)
	{
		float gravity = GetComponent<FakeGravity>().Strength * -1f;
		Vector3 offset = a_Target - a_Origin;
		Vector3 groundOffset = new Vector3(offset.x, 0f, offset.z);
		float y = offset.y / a_Time + 0.5f * gravity * a_Time;
		float d = groundOffset.magnitude / a_Time;
		Vector3 result = groundOffset.normalized * d;
		result.y = y;
		return result;
	}
	
	protected override void OnHit(Collider aOther)
	{
		CreateTrap();
		// Hides the projectile instead of pooling it until the trap it created returns to its
		// pool.
		base.gameObject.SetActive(false);
	}
	
	private IEnumerator FailSafeKill()
	{
		// Acts as a fail-safe: a projectile that falls below y = −100 without hitting anything
		// kills itself and goes back to the pool.
		while (base.transform.position.y > -100f)
		{
			yield return null;
		}
		Kill();
		yield break;
	}
	
	private void CreateTrap()
	{
		RaycastHit raycastHit;
		Ray ray = new Ray(base.transform.position + Vector3.up, -Vector3.up);
		// Casts downward from one unit above to find the terrain; if no ground is found,
		// no trap is created.
		if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity, (int)LayerMaskConstants.GROUND))
		{
			m_FireTrap = MonoSingleton<FXManager>.Instance.PlayFX(m_TrapRData, raycastHit.point, Vector3.forward, 0f, "CombatSpecific", -1f, false, false);
			m_FireTrap.OnAddedToPool += OnTrapReturnedToPool;
			m_FireTrap.GetComponent<FlamaFireTrapImpact>().Init(m_Thrower, m_Damage, m_AutoExplodeDelay, m_FireColumnRData);
			MonoSingleton<AudioManager>.Instance.PlaySound("Flama_FireTrap_Land_SFX", m_FireTrap.transform, 1f, 0f, 0f);
		}
	}
	
	private void OnTrapReturnedToPool(PlayingFX aTrapFX)
	{
		aTrapFX.OnAddedToPool -= OnTrapReturnedToPool;
		m_FireTrap = null;
		// Stops the fall watch, since the trap has ended and the projectile is about to be pooled.
		StopCoroutine("FailSafeKill");
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			base.gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
	}
	
	public override void Kill()
	{
		StopCoroutine("FailSafeKill");
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			base.gameObject.SetActive(true);
			playingFX.AddToPool();
			playingFX = null;
		}
		// Unsubscribes before killing the trap, so OnTrapReturnedToPool does not pool this
		// projectile a second time.
		if (m_FireTrap)
		{
			m_FireTrap.OnAddedToPool -= OnTrapReturnedToPool;
			m_FireTrap.GetComponent<FlamaFireTrapImpact>().Kill();
			m_FireTrap = null;
		}
	}
	
	/// <summary>
	/// Ignores every bounce request.
	/// </summary>
	public override void Bounce(Vector3 aDirection)
	{
	}
}
