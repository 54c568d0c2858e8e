/*
 * Deals repeated damage around the cyclone effect. Init stores the damage and owner and starts a
 * loop that damages every character on the opposing layer within 3 units. After a hit it waits one
 * second before damaging again. Kill ends the loop and returns the effect to the pool, and
 * OnExitPool primes the wait so damage starts one second after reuse.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class StormEyeCyclone : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_CycloneSampler;

	private int m_damage;
	private float m_DamageCooldown;

	private CharacterController m_Controller;


	private const float DAMAGE_COOLDOWN = 1f;

	private bool m_IsActive = false;

	public void Init(int aDamage, CharacterController aController, StormEyeData aData)
	{
		m_damage = aDamage;
		m_IsActive = true;

		m_Controller = aController;

		StartCoroutine(DamageKnight());
	}

	public void Kill()
	{
		m_IsActive = false;
		StopCoroutine(DamageKnight());
		gameObject.GetComponent<PlayingFX>().AddToPool();
	}

	private IEnumerator DamageKnight()
	{
		// The loop runs until Kill clears m_IsActive.
		while (m_IsActive)
		{
			while (m_DamageCooldown > 0)
			{
				m_DamageCooldown -= Time.deltaTime;
				yield return null;
			}

			// An allied owner damages enemies; otherwise the cyclone damages knights.
			int layerMask = m_Controller.IsAlly() ? (int)LayerMaskConstants.ENEMY : (int)LayerMaskConstants.KNIGHT;
			Collider[] characters = Physics.OverlapSphere(transform.position, 3f, layerMask);

			foreach (Collider col in characters)
			{
				CharacterController character = col.GetComponent<CharacterController>();
				if (character != null)
				{
					character.ReceiveHit(new HitData(m_damage, m_Controller));
					// The wait restarts only when someone was hit, so with nobody nearby the
					// sphere is tested every frame.
					m_DamageCooldown = DAMAGE_COOLDOWN;
				}
			}

			yield return null;
		}
	}

	public void OnEnterPool()
	{
		
	}

	public void OnExitPool()
	{
		// Primes the delay so that a reused cyclone does not hit on its first frame.
		m_DamageCooldown = DAMAGE_COOLDOWN;
	}
}
