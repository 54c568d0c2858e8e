/*
 * Plays a cast effect with a travelling projectile. Activate restarts the particle system and
 * shows the projectile at the initial transform. Update then slides it in a straight line to the
 * final transform over m_TimeToReachTarget seconds and hides it. Returning to the pool hides the
 * projectile and puts it back at the start.
 */
using UnityEngine;
using BelmeZa;

public class EnemyPowerCastFX : MonoBehaviour, IPoolableObject
{
	public Transform m_InitialProjectileTransform;
	public Transform m_FinalProjectileTransform;
	public ParticleSystem m_ActivateParticleSystem;
	public GameObject m_Projectile;
	private	float m_CurrentTime = 0f;
	public float m_TimeToReachTarget = 0.5f;
	
	// Update is called once per frame
	void Update()
	{
		if(m_Projectile.activeSelf)
		{
			m_CurrentTime += Time.deltaTime;
			// Vector3.Lerp clamps the ratio to 1, so with the 0.5 s default the projectile is
			// halfway after 0.25 s and rests on the final point until it is hidden.
			m_Projectile.transform.position = Vector3.Lerp(m_InitialProjectileTransform.position, m_FinalProjectileTransform.position, m_CurrentTime/m_TimeToReachTarget);
			if(m_CurrentTime > m_TimeToReachTarget)
			{
				m_Projectile.SetActive(false);
			}
		}
	}

	public void Activate()
	{
		m_Projectile.SetActive(false);
		m_ActivateParticleSystem.Clear();
		m_ActivateParticleSystem.Stop(); //Force the Particle to be deactivate
		m_ActivateParticleSystem.Play();
		m_CurrentTime = 0;
		m_Projectile.transform.localPosition = m_InitialProjectileTransform.position;
		m_Projectile.SetActive(true);
	}
	
	#region IPoolableObject implementation
	public void OnExitPool ()
	{
	}
	
	public void OnEnterPool ()
	{
		m_Projectile.SetActive(false);
		m_Projectile.transform.localPosition = m_InitialProjectileTransform.position;
	}
	#endregion
}
