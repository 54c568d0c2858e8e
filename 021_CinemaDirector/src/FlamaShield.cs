/*
 * Creates a pooled shield zone. On Init it adds a damage-over-time status with a HitFrequency of
 * 0.5 to its EffectZone, dealing the given damage credited to the thrower. Kill returns it to the
 * pool.
 */
using BelmeZa;
using UnityEngine;

public class FlamaShield : MonoBehaviour, IPoolableObject
{
	public CollisionSampler m_CollisionSampler;
	
	private CharacterController m_Thrower;
	
	private int m_Damage;
	
	public void Init(CharacterController aThrower, int aDamage)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		SetEffectZone();
	}
	
	public void OnEnterPool()
	{
		m_CollisionSampler.enabled = false;
	}
	
	public void OnExitPool()
	{
		m_CollisionSampler.enabled = true;
	}
	
	private void SetEffectZone()
	{
		HitData hitData = new HitData(m_Damage, m_Thrower);
		DamageOverTimeData statusData = new DamageOverTimeData
		{
			HitFrequency = 0.5f,
			m_HitData = hitData,
			m_StatusClass = typeof(DamageOverTimeEffect)
		};
		// Each Init adds a status to the EffectZone found on the same GameObject.
		GetComponent<EffectZone>().AddStatus(statusData);
	}
	
	public void Kill()
	{
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
}
