/*
 * Controls one pooled saw blade of the Rock Ripper power. Init stores the damage data and the
 * caster, then arms the blade's collider after m_ActivateDelay. OnFadeOut, started by
 * RockRipperPower, disables the collider again. Each LateUpdate moves the collider to the first
 * live particle of m_ParticleSystem, so hits follow the visible blade, and an enemy it touches
 * while enabled takes a hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class RockRipper : UnityBehaviour, IPoolableObject
{

	public ParticleSystem				m_ParticleSystem;
	Collider							m_Ripper;
	RockRipperData						m_Data;
	CharacterController					m_Caster;
	ParticleSystem.Particle[]			m_Particles;

	public RockRipper()
	{
		
	}

	public virtual void OnEnterPool()
	{
		// Stopping coroutines keeps a pending arm or disarm from firing on a blade that is back in
		// the pool.
		StopAllCoroutines();
	}

	public virtual void OnExitPool()
	{
		
	}

	public void Init(RockRipperData aData, CharacterController aCaster)
	{
		m_Data		= aData;
		m_Caster	= aCaster;
		// The collider is looked up on this same object, so the script must sit next to the
		// collider it drives.
		m_Ripper	= GetComponent<Collider>();

		StartCoroutine(ActivateRipper());
	}

	public IEnumerator ActivateRipper()
	{
		yield return new WaitForSeconds(m_Data.m_ActivateDelay);
		m_Ripper.enabled = true;
	}

	public IEnumerator OnFadeOut(float aDelay)
	{
		yield return new WaitForSeconds(aDelay);
		m_Ripper.enabled = false;
	}


	void LateUpdate()
	{
		InitializeIfNeeded();
		int numParticlesAlive = m_ParticleSystem.GetParticles(m_Particles);

		// When the system has no live particles, the collider stays where it was last placed.
		if(m_Ripper != null && numParticlesAlive > 0)
		{
			m_Ripper.transform.localPosition = m_Particles[0].position;
		}
	}

	// Initialize the data if it hasn't been already
	void InitializeIfNeeded () 
	{
		ParticleSystem.MainModule main = m_ParticleSystem.main;
		// The buffer only grows. It is sized to maxParticles so that GetParticles can return every
		// live particle.
		if (m_Particles == null || m_Particles.Length < main.maxParticles)
			m_Particles = new ParticleSystem.Particle[main.maxParticles];
	}

	private void OnTriggerEnter(Collider aCol)
	{
		// Shifting 1 by the object's layer gives that layer's mask bit, and the test passes only
		// if the bit is in the ENEMY mask.
		if (((1 << aCol.gameObject.layer) & (int)LayerMaskConstants.ENEMY) != 0)
		{
			EnemyController enemy = aCol.GetComponent<EnemyController>();
			// Dead enemies are skipped, so they get neither the hit sound nor damage.
			if (enemy != null &&  !enemy.IsDead())
			{
				MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("RockRipper_Hit_SFX", enemy.transform, 1f);
				AttackEnemy(enemy);
			}
		}
	}

	private void AttackEnemy(EnemyController aEnemy)
	{
		HitData hitData = new HitData(
			                  m_Data.m_FlatBaseDamage, m_Caster,
			                  m_Data.GenericData.m_PowerElement) {
			AttackPowerPercent = m_Data.m_DamageAttackPercent,
			PowerColor = m_Data.GenericData.PowerColor
		};
		aEnemy.ReceiveHit(hitData);
	}
}
