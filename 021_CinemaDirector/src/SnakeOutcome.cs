/*
 * Fires snake projectiles from the caster one after another. ActivateEffects starts the loop sound
 * and the first shot, and each shot restarts the Cooldown coroutine, which fires the next one
 * while enough phase time remains. A projectile's collision callback hits the enemy, heals the
 * caster by a share of the hit's damage, and returns the projectile to the pool. m_ProjectileList
 * holds projectiles still in flight so ManagePhaseDone can unhook and fade them.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnakeOutcome : ComboPowerOutcome
{
	const float DURATION_OFFSET = 1f;
	SnakeOutcomeData m_TypedData;
	List<SnakeOutcomeProjectile> m_ProjectileList;
	HitData m_HitData;
	AudioObject m_LoopSfx;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as SnakeOutcomeData;
		m_ProjectileList = new List<SnakeOutcomeProjectile>();
		m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
		m_HitData.HitSoundName = m_TypedData.m_HitSfx;
		m_HitData.HitFX = m_TypedData.m_HitFx;
		m_HitData.HitFXColors = m_TypedData.m_HitFxColorList;
		m_HitData.FxPoolName = "Power";
	}

	void AddProjectile()
	{
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_ProjectileSfx, 1f, 0f);
		PlayingFX projectileFx = PlayComboFX(m_TypedData.m_ProjectileFx, m_Caster.Position, Vector3.zero, m_RemainingTime, -1);
		SnakeOutcomeProjectile element = projectileFx.gameObject.GetComponent<SnakeOutcomeProjectile>();
		m_ProjectileList.Add(element);
		element.Init(m_TypedData.m_ProjectileSpeed, m_TypedData.m_ProjectileRadius, m_TypedData.m_ProjectileMaxAngleOscillation, m_TypedData.m_ProjectileAngleOscillationIncrementation, projectileFx);
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_Caster.Position);
		if (closestEnemy != null)
		{
			projectileFx.transform.LookAt(closestEnemy.Position);
		}
		else
		{
			Vector3 position = m_Caster.Position;
			// With no enemy to aim at, the projectile faces a random point near the caster on the
			// horizontal plane.
			float angle1 = UnityEngine.Random.value * 360f;
			float angle2 = UnityEngine.Random.value * 360f;
			position.x += Mathf.Cos(angle1 * Mathf.Deg2Rad);
			position.z += Mathf.Sin(angle2 * Mathf.Deg2Rad);
			projectileFx.transform.LookAt(position);
		}
		element.OnCollisionEnterSnake += OnCollisionEnterSnake;
		element.Move();
		// Chaining stops once too little time is left. With the default 3 s cooldown and the 1 s
		// offset, no further shot is scheduled once 4 s or less remain.
		if (m_RemainingTime > m_TypedData.m_ProjectileCooldown + DURATION_OFFSET)
		{
			// Stopping first keeps a single Cooldown running at a time.
			StopCoroutine("Cooldown");
			StartCoroutine("Cooldown");
		}
	}

	IEnumerator Cooldown()
	{
		float time = m_TypedData.m_ProjectileCooldown;
		while (time > 0)
		{
			time = time - Time.deltaTime;
			yield return null;
		}
		AddProjectile();
	}

	void OnCollisionEnterSnake(SnakeOutcomeProjectile a_Projectile, CharacterController a_Enemy)
	{
		// The handler unhooks itself, so this phase handles at most one collision per projectile.
		a_Projectile.OnCollisionEnterSnake -= OnCollisionEnterSnake;
		if (a_Enemy != null)
		{
			a_Enemy.ReceiveHit(m_HitData);
		}
		// The heal is applied even when no enemy was hit. With 1000 damage and the default 0.1
		// ratio, the caster regains 100.
		int heal = Mathf.RoundToInt(m_HitData.Damage * m_TypedData.m_DrainRatio);
		m_Caster.DirectHeal(heal);
		AddHealFx();
		a_Projectile.FadeAndAddToPool(m_TypedData.m_ProjectileFadeOut);
		m_ProjectileList.Remove(a_Projectile);
	}

	void AddHealFx()
	{
		PlayingFX auraFx = PlayComboFX(m_TypedData.m_HealFx, m_Caster.VisualTransform.position, Vector3.zero, m_TypedData.m_HealFxDuration + m_TypedData.m_HealFxFadeDelay, m_TypedData.m_HealFxDuration);
		auraFx.transform.SetParent(m_Caster.VisualTransform, true);
	}

	void PlayLoopSfx()
	{
		m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1f, 0f);
		if (m_LoopSfx != null)
		{
			// Clearing the field when playback completes keeps ManagePhaseDone from stopping a
			// sound that has already finished.
			m_LoopSfx.SetPlayingCompleteCallback(aAudioObject => m_LoopSfx = null);
		}
	}

	public override void ActivateEffects()
	{
		PlayLoopSfx();
		AddProjectile();
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopCoroutine("Cooldown");
		// A cancelled phase stops the loop at once, while a normal finish fades it over
		// m_LoopSfxFadeOut.
		if (aIsPhaseCanceled)
		{
			if (m_LoopSfx != null)
			{
				m_LoopSfx.Stop();
			}
		}
		else
		{
			if (m_LoopSfx != null)
			{
				m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
			}
		}

		if (m_ProjectileList != null)
		{
			for (int i = m_ProjectileList.Count, t = 0; t < i; t++)
			{
				m_ProjectileList[t].OnCollisionEnterSnake -= OnCollisionEnterSnake;
				m_ProjectileList[t].DeleteTargetHelper();
				m_ProjectileList[t].FadeAndAddToPool(m_TypedData.m_ProjectileFadeOut);
			}
			m_ProjectileList.Clear();
			m_ProjectileList = null;
		}
	}
}
