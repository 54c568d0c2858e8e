/*
 * Sends a pooled fire wave along the x axis that damages each HitableObject at most once per
 * launch. Once it has covered m_MaxDist, it stops dealing damage, stops its particles, fades the
 * wave material's alpha to zero and pools itself. It starts at half the given speed. After a
 * caller sets InfernoActive to true, Update raises the speed toward the full value whenever the
 * x-limit test passes. The collision handler is wired in OnExitPool and removed in OnEnterPool.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlamaInferno : MonoBehaviour, IPoolableObject
{
	private const int COMBATZONE_OFFSET = 15;
	
	private const int INFERNO_SLOWDOWN_FACTOR = 2;

	public bool InfernoActive
	{
		get
		{
			return m_Active;
		}
		set
		{
			m_Active = value;
		}
	}
	
	public CollisionSampler m_CollisionSampler;
	
	public GameObject m_Wave;
	
	public List<ParticleSystem> m_FireParticleSystem;
	
	private CharacterController m_Thrower;
	
	private int m_Damage;
	
	private float m_Speed;
	
	private int m_Direction;
	
	private float m_MaxDist;
	
	private float m_CurDist;
	
	private List<HitableObject> m_HitKnights;
	
	private bool m_Active;
	
	private float m_WaveAlpha;
	
	private bool m_CanDamage;
	
	private float m_SpeedLimit;
	
	private Vector3 m_LeftLimit;

	private Vector3 m_RightLimit;
	
	public void Init(CharacterController aThrower, int aDamage, float aSpeed, int aDirection, float aMaxDist, Vector3 aZoneCenter)
	{
		m_Thrower = aThrower;
		m_Damage = aDamage;
		// For example, an aSpeed of 4 starts the wave at 2 units per second, and m_SpeedLimit
		// keeps 4 as the ceiling.
		m_Speed = aSpeed / INFERNO_SLOWDOWN_FACTOR;
		m_SpeedLimit = aSpeed;
		m_Direction = aDirection;
		m_MaxDist = aMaxDist;
		m_CurDist = 0f;
		// Creates a fresh hit list on each Init so a reused wave can hit each target once again.
		m_HitKnights = new List<HitableObject>();
		m_Active = false;
		m_WaveAlpha = 1f;
		m_CanDamage = true;
		m_LeftLimit = new Vector3(aZoneCenter.x + COMBATZONE_OFFSET, aZoneCenter.y, aZoneCenter.z);
		m_RightLimit = new Vector3(aZoneCenter.x - COMBATZONE_OFFSET, aZoneCenter.y, aZoneCenter.z);
		UpdateWaveAlpha();
		StartCoroutine(WaveSequence());
	}
	
	private void Update()
	{
		bool outsideLimits = base.transform.position.x < m_LeftLimit.x || base.transform.position.x > m_RightLimit.x;
		if (m_Active && outsideLimits && m_Speed < m_SpeedLimit)
		{
			// Adds deltaTime each frame, so the speed climbs about 1 unit per second. Going from 2
			// to 4 takes roughly 2 seconds and can pass the limit by up to one frame's deltaTime.
			m_Speed += Time.deltaTime;
		}
		Vector3 position = base.transform.position;
		float step = m_Speed * Time.deltaTime * m_Direction;
		position.x += step;
		base.transform.position = position;
		// Adds the absolute distance travelled whichever way the wave moves. The sign of
		// m_Direction sets the direction, and its size also scales each step.
		m_CurDist += Mathf.Abs(step);
	}
	
	private IEnumerator WaveSequence()
	{
		for (int i = 0; i < m_FireParticleSystem.Count; i++)
		{
			if (!(m_FireParticleSystem[i] == null))
			{
				m_FireParticleSystem[i].Play();
			}
		}
		while (m_CurDist < m_MaxDist)
		{
			yield return null;
		}
		// Stops damage here even though the wave keeps moving while it fades.
		m_CanDamage = false;
		for (int j = 0; j < m_FireParticleSystem.Count; j++)
		{
			if (!(m_FireParticleSystem[j] == null))
			{
				m_FireParticleSystem[j].Stop();
			}
		}
		while (m_WaveAlpha > 0f)
		{
			// Lowers alpha by 1.5 per second, so the fade from 1 lasts about two-thirds of a
			// second.
			m_WaveAlpha -= 1.5f * Time.deltaTime;
			UpdateWaveAlpha();
			yield return null;
		}
		Kill();
		yield break;
	}
	
	private void UpdateWaveAlpha()
	{
		m_Wave.GetComponent<Renderer>().materials[0].SetColor("_VertexAxis", new Color(0f, 0f, 0f, m_WaveAlpha));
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
		if (m_CanDamage)
		{
			HitableObject hitable = aOther.GetComponent<HitableObject>();
			// m_HitKnights limits each object to one hit per launch, however many collision starts
			// it produces.
			if (hitable != null && m_HitKnights.IndexOf(hitable) < 0)
			{
				hitable.ReceiveHit(new HitData(m_Damage, m_Thrower));
				m_HitKnights.Add(hitable);
			}
		}
	}
	
	public void Kill()
	{
		// Stops WaveSequence so a Kill during the wave does not lead to a second Kill when the
		// fade ends.
		StopAllCoroutines();
		m_Active = false;
		PlayingFX playingFX = GetComponent<PlayingFX>();
		if (playingFX != null)
		{
			playingFX.AddToPool();
			playingFX = null;
		}
	}
}
