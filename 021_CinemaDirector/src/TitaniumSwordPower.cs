/*
 * Runs a sword power that spawns a sword effect in front of the caster and sends it seeking the
 * nearest targetable enemy again and again, damaging each character it touches. Cast passes
 * UnleashPower to the caster as the callback. UnleashPower builds the shared hit data and spawns
 * the sword. After that, the sword's events drive everything: OnSeekCompleted either launches
 * another seek or starts a polling coroutine that waits for an enemy, OnSpinningStarted spawns an
 * effect that FollowSword keeps on the sword, and OnExplosionActivated fades that effect and plays
 * an explosion. ManagePowerDone stops both coroutines and detaches every sword handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TitaniumSwordPower : Power
{
	TitaniumSwordData m_TypedPowerData;
	HitData m_HitData;

	PlayingFX m_SpinningFx;
	TitaniumSword m_TitaniumSword;

	Coroutine m_FollowSword;
	Coroutine m_WaitSeekableEnemy;

	public override void Cast()
	{
		// SpecificData must be a TitaniumSwordData; otherwise the as-cast gives null and every
		// later read of m_TypedPowerData fails.
		m_TypedPowerData = mPowerData.SpecificData as TitaniumSwordData;

		mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		// The hit data is built before the sword exists, so OnCollisionStart always has it ready
		// to pass to ReceiveHit.
		CreateDoTHitData();

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

		if(CombatEnemyUtil.GetTargetableEnemyList().Count > 0)
		{
			Vector3 enemyDir = CombatEnemyUtil.GetClosestTargetDirection(mCaster);
		}

		// The sword appears m_SwordSpawningDistance along the caster's forward. For example, a
		// caster at (0,0,0) facing +Z with a distance of 2 spawns it at (0,0,2).
		CreateSwordFx(mCaster.Position + mCaster.transform.forward * m_TypedPowerData.m_SwordSpawningDistance);

		base.UnleashPower();
	}

	void CreateDoTHitData()
	{
		// One HitData, combining flat damage with an attack power percent, is shared by every hit
		// this cast deals.
		m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_DamagePercent;
		m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
	}

	IEnumerator WaitSeekableEnemy()
	{
		// Checks once per frame, at end of frame, and hands control back to OnSeekCompleted, which
		// checks the enemy list again before seeking.
		while(CombatEnemyUtil.GetTargetableEnemyList().Count <= 0)
		{
			yield return new WaitForEndOfFrame();
		}

		OnSeekCompleted();
	}

	Vector3 GetNextGoTo()
	{
		// Callers check that the targetable list is non-empty first, because closestEnemy is used
		// without a null check.
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_TitaniumSword.transform.position);
		Vector3 closestDir = closestEnemy.Position - m_TitaniumSword.transform.position;
		closestDir.y = 0f;

		// The direction is flattened to the XZ plane and normalized. For example, a sword at
		// (0,1,0) and an enemy at (3,0,4) give (3,0,4)/5 = (0.6,0,0.8).
		return closestDir.normalized;
	}

	void CreateSwordFx(Vector3 a_Pos)
	{
		float initialDuration = GetDuration();
		// The fade starts at the duration minus m_SwordFxFade. For example, a duration of 8 with a
		// fade of 1 starts fading at 7.
		PlayingFX swordFx = PlayPowerFX(m_TypedPowerData.m_SwordFx, a_Pos, Vector3.zero, initialDuration, initialDuration - m_TypedPowerData.m_SwordFxFade);
		m_TitaniumSword = swordFx.GetComponentInChildren<TitaniumSword>();
		// These four subscriptions are removed in ManagePowerDone; the sword reference is dropped
		// there too.
		m_TitaniumSword.OnSpinningStarted += OnSpinningStarted;
		m_TitaniumSword.OnExplosionActivated += OnExplosionActivated;
		m_TitaniumSword.OnSeekCompleted += OnSeekCompleted;
		m_TitaniumSword.CollisionSampler.OnCollisionStart += OnCollisionStart;

		// The sword gets its speed, time and distance limits before its first StartSeek.
		m_TitaniumSword.Init(m_TypedPowerData.m_SwordSpeed, m_TypedPowerData.m_SwordMaxDuration, m_TypedPowerData.m_SwordMaxDistance);

		if(CombatEnemyUtil.GetTargetableEnemyList().Count > 0)
		{
			BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ActivateSfx);

			m_TitaniumSword.StartSeek(GetNextGoTo());
		}
		else
		{
			// Any earlier poll is stopped so that only one WaitSeekableEnemy runs at a time.
			if(m_WaitSeekableEnemy != null)
			{
				StopCoroutine(m_WaitSeekableEnemy);
				m_WaitSeekableEnemy = null;
			}

			m_WaitSeekableEnemy = StartCoroutine("WaitSeekableEnemy");
		}
	}

	void OnSpinningStarted()
	{
		// The spinning effect is given the full power Duration and fades m_SpinningFxFade before
		// its end, unless OnExplosionActivated fades it earlier.
		m_SpinningFx = PlayPowerFX(m_TypedPowerData.m_SpinningFx, m_TitaniumSword.transform.position, Vector3.zero, m_TypedPowerData.Duration, m_TypedPowerData.Duration - m_TypedPowerData.m_SpinningFxFade);
		if(m_FollowSword != null)
		{
			StopCoroutine(m_FollowSword);
		}
        
        m_FollowSword = StartCoroutine("FollowSword");
    }
    
    IEnumerator FollowSword()
    {
    	// Because this is a do-while, the effect is placed on the sword at least once even if the
    	// sword has already stopped moving.
    	do
        {
        	m_SpinningFx.transform.position = m_TitaniumSword.transform.position;
            yield return null;
        }while(m_TitaniumSword.IsMoving);
    }

	void OnExplosionActivated()
	{
		if(m_SpinningFx != null)
		{
			m_SpinningFx.FadeAndAddToPool(m_TypedPowerData.m_SpinningFxFade);
		}
        
		PlayPowerFX(m_TypedPowerData.m_ExplosionFx, m_TitaniumSword.transform.position, Vector3.zero, m_TypedPowerData.m_ExplosionFxDuration, -1f);
	}

	void OnSeekCompleted()
	{
		if(CombatEnemyUtil.GetTargetableEnemyList().Count > 0)
		{
			// A new seek starts only if the remaining activation time covers a full sword run plus
			// its fade. For example, with 3 s left, a max duration of 2 and a fade of 0.5, 3 >=
			// 2.5, so it seeks; with 2 s left it does not.
			if(BelmeZa.MonoSingleton<PowerActivationManager>.Instance.RemainingTime >= m_TypedPowerData.m_SwordMaxDuration + m_TypedPowerData.m_SpinningFxFade)
			{
				BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_ActivateSfx);

				m_TitaniumSword.StartSeek(GetNextGoTo());
			}
		}
		else
		{
			if(m_WaitSeekableEnemy != null)
			{
				StopCoroutine(m_WaitSeekableEnemy);
				m_WaitSeekableEnemy = null;
			}

			m_WaitSeekableEnemy = StartCoroutine("WaitSeekableEnemy");
		}
	}

	void OnCollisionStart(GameObject a_Enemy)
	{
		// Only colliders carrying a CharacterController take damage; anything else the sampler
		// reports is ignored.
		CharacterController characterEnemy = a_Enemy.GetComponent<CharacterController>();
		if(characterEnemy != null)
		{
			BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_HitSfx);

			characterEnemy.ReceiveHit(m_HitData);
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if(m_FollowSword != null)
		{
			StopCoroutine(m_FollowSword);
			m_FollowSword = null;
		}

		if(m_WaitSeekableEnemy != null)
		{
			StopCoroutine(m_WaitSeekableEnemy);
			m_WaitSeekableEnemy = null;
		}

		// The null check covers a power that ends before CreateSwordFx has run.
		if(m_TitaniumSword != null)
		{
			m_TitaniumSword.OnSpinningStarted -= OnSpinningStarted;
			m_TitaniumSword.OnExplosionActivated -= OnExplosionActivated;
			m_TitaniumSword.OnSeekCompleted -= OnSeekCompleted;
			m_TitaniumSword.CollisionSampler.OnCollisionStart -= OnCollisionStart;

			m_TitaniumSword = null;
		}
	}
}
