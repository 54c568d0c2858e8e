/*
 * Plays a shield activation effect, then releases a projectile that rises on its own. Activate
 * hides the projectile, restarts the particle system from empty and starts the delay coroutine.
 * After m_ProjectileDelay seconds the coroutine shows the projectile, detaches it from its parent
 * and moves it to this object. From then on, Update lifts it each frame until Kill stops any
 * pending delay and hides it.
 */
using System.Collections;
using UnityEngine;


public class ShieldOfAbsorbtionFX : MonoBehaviour
{
	public GameObject m_Activate;
	public ParticleSystem m_ActivateParticleSystem;
	public GameObject m_Projectile;
	public float m_ProjectileSpeed = 5;
	public float m_ProjectileDelay = 3;

	private Coroutine m_ProjectileDelayCoroutine;
	
	private void Start()
	{
	
	}
	
	private void Update()
	{
		if (m_Projectile.activeSelf)
		{
			// MoveTowards caps each step at one unit upward. At the default speed of 5 and a 0.02
			// second frame, the projectile rises 0.1 units per frame.
			m_Projectile.transform.position = Vector3.MoveTowards(
			                                             m_Projectile.transform.position,
			                                             m_Projectile.transform.position + Vector3.up, 
			                                             m_ProjectileSpeed * Time.deltaTime);
		}
	}
	
	public void Activate()
	{
		m_Projectile.SetActive(false);

		if (m_ActivateParticleSystem != null)
		{
			m_ActivateParticleSystem.Clear();
			m_ActivateParticleSystem.Stop();
			m_ActivateParticleSystem.Play();
		}

		m_ProjectileDelayCoroutine = StartCoroutine(ProjectileDelay());
	}
	
	IEnumerator ProjectileDelay()
	{
		yield return new WaitForSeconds(m_ProjectileDelay);
		m_Projectile.SetActive(true);
		m_Projectile.transform.SetParent(null);
		m_Projectile.transform.position = transform.position;
	}
	
	public void Kill()
	{
		if (m_ProjectileDelayCoroutine != null)
		{
			StopCoroutine(m_ProjectileDelayCoroutine);
			m_ProjectileDelayCoroutine = null;
		}
		m_Projectile.SetActive(false);

	}
}
