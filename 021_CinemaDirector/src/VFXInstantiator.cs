/*
 * Spawns the particle-system prefab at this object, parents it here and hands its transform to the
 * VFX track group as its actor. Unload destroys the clone and clears the reference.
 */
using CinemaDirector;
using UnityEngine;

public class VFXInstantiator : MonoBehaviour
{
	public InstantiatedVFXTrackGroup m_InstantiatedVFXTrackGroup;
	public GameObject m_ParticleSystem;

	[CinemaReadOnly] public GameObject m_ParticleSystemGO;
	
	public void Load()
	{
		if (m_ParticleSystem == null)
		{
			return;
		}

		m_ParticleSystemGO = Instantiate(m_ParticleSystem, transform.position, transform.rotation);
		m_ParticleSystemGO.transform.SetParent(transform);
		m_InstantiatedVFXTrackGroup.Actor = m_ParticleSystemGO.transform;
	}

	public void Unload()
	{
		if (m_ParticleSystemGO != null)
		{
			Destroy(m_ParticleSystemGO);
			m_ParticleSystemGO = null;
		}
	}
}
