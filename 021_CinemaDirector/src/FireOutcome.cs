/*
 * Rains fireballs around the caster while the outcome runs. A coroutine drops one fireball roughly
 * every m_FireballFrequency seconds at a random spot near the caster. A fireball's first collision
 * plays a sound, damages and knocks back enemies within the explosion radius, shakes the camera,
 * plays an impact effect and returns the fireball to its pool.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireOutcome : ComboPowerOutcome
{
	private FireOutcomeData m_PhaseData;

	private const float FIREBALL_FX_DURATION = 3f;

	private HitData m_FireballHitData;

	private Coroutine m_SpawnFireballRain;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		m_PhaseData = (aPhaseData as FireOutcomeData);
		base.InitialisePhase(aPhaseData, aPowerData);
		m_FireballHitData = CreateComboHitData(m_PhaseData.m_FlatDamage, m_PhaseData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
	}

	public override void ActivateEffects()
	{
		m_SpawnFireballRain = StartCoroutine("SpawnFireballRain");
	}

	private IEnumerator SpawnFireballRain()
	{
		// A do-while loop, so at least one fireball drops even if m_RemainingTime is already zero.
		do
		{
			// Jitter of up to 0.1 s either way: with the default frequency of 1, the gap ranges
			// from 0.9 to 1.1 s.
			float timeLeft = m_PhaseData.m_FireballFrequency + UnityEngine.Random.Range(-0.1f, 0.1f);
			Vector3 randomPos = CombatEnemyUtil.GetRandomPositionAround(m_Caster.transform, m_PhaseData.m_SpawningRadius, 2f, 0.7f);
			PlayingFX fireball = PlayComboFX(m_PhaseData.m_FireballRData, randomPos + Vector3.up * 20f, Vector3.zero, FIREBALL_FX_DURATION, -1f);
			// Zeroing the velocity first means the impulse alone sets the fall, whatever motion a
			// pooled fireball carried.
			fireball.transform.GetComponent<Rigidbody>().velocity = Vector3.zero;
			fireball.transform.GetComponent<Rigidbody>().AddForce(Vector3.down * m_PhaseData.m_FireballFallSpeed, ForceMode.Impulse);
			fireball.GetComponent<CollisionSampler>().OnCollisionStartDetailed += OnFireballCollision;
			GameAudioManager.Instance.Play3DSound(m_PhaseData.m_BallAppearSfx, m_Caster.Position, 0f, 500f);
			while (timeLeft > 0f)
			{
				timeLeft -= Time.deltaTime;
				yield return null;
			}
		}
		while (m_RemainingTime > 0f);
	}

	private void OnFireballCollision(GameObject aHittedObj, GameObject aFireballObj)
	{
		GameAudioManager.Instance.Play3DSound(m_PhaseData.m_BallHitSfx, m_Caster.Position, 0f, 500f);
		// Unsubscribing first makes each fireball explode only once, even if it keeps colliding
		// before returning to the pool.
		aFireballObj.GetComponent<CollisionSampler>().OnCollisionStartDetailed -= OnFireballCollision;
		CreateExplosion(aFireballObj.transform.position, m_PhaseData.m_FireballExplosionRadius);
		aFireballObj.GetComponent<PlayingFX>().AddToPool();
	}

	private void CreateExplosion(Vector3 aPosition, float aRadius)
	{
		// Only colliders on the ENEMY layer count; null entries are skipped below.
		List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange(aPosition, aRadius, null, (int)LayerMaskConstants.ENEMY);
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			if (!(enemiesInRange[i] == null))
			{
				enemiesInRange[i].ReceiveHit(m_FireballHitData);
				Vector3 normalized = (enemiesInRange[i].transform.position - base.transform.position).normalized;
				enemiesInRange[i].KnockBack(normalized, m_PhaseData.m_FireballKnockback);
			}
		}
		CombatManager.Instance.SmallCameraShake();
		PlayComboFX(m_PhaseData.m_FireImpactRData, aPosition, Vector3.zero, 2f, -1f);
	}

	public override void ManagePhaseDone(bool aIsPowerCanceled)
	{
		if (m_SpawnFireballRain != null)
		{
			StopCoroutine(m_SpawnFireballRain);
		}
	}
}
