/*
 * Runs the toad power. The caster is hidden, made invincible and stops taking input while a toad
 * effect jumps between enemies, damaging every character within a radius of each landing.
 * UnleashPower builds the per-cast lists, jump count and hit data, then CreateActivate spawns the
 * toad and starts the wait timer. When the timer ends, the toad is sent at the closest enemy. Its
 * OnTarget landing moves the caster there, hits and squashes enemies, and then either restarts the
 * timer or forces the power done. ManagePowerDone restores the caster and ends the squash effects
 * that were recorded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ToadPower : Power
{
	/// <summary>
	/// Only bit 16 is set, so range queries match objects on layer 16 alone.
	/// </summary>
	const int ENEMY_LAYER_MASK = 1 << 16;

	ToadData m_TypedPowerData;
	ToadElement m_ToadElement;
	List<CharacterController> m_EnemyTargetedList;
	List<SquishedEffect> m_SquishedEffectList;
	HitData m_HitData;
	/// <summary>
	/// Counts down the remaining jumps, and also tells WaitBeforeAttack whether the first jump has
	/// happened yet.
	/// </summary>
	int m_JumpCount;
    
	Coroutine m_WaitBeforeAttack;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as ToadData;
		mCaster.CastPower(m_TypedPowerData.GenericData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();

		m_EnemyTargetedList = new List<CharacterController>();
		m_SquishedEffectList = new List<SquishedEffect>();

		m_JumpCount = m_TypedPowerData.m_JumpCount;

		m_HitData = new HitData(m_TypedPowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
		m_HitData.PowerColor = m_TypedPowerData.GenericData.PowerColor;
		m_HitData.AttackPowerPercent = m_TypedPowerData.m_RatioDamage;

		CreateActivate();
		// Passing false hides the caster, turns off its physics and input, and makes it invincible
		// until ManagePowerDone passes true.
		CasterDisappear(false);
	}

	void CreateActivate()
	{
	    MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_AppearSfx);

		PlayingFX activateFx = PlayPowerFX(m_TypedPowerData.m_ActivateFx, mCaster.Position, Vector3.zero, m_TypedPowerData.Duration, m_TypedPowerData.Duration - m_TypedPowerData.m_ActivateFxFadeTime);
		activateFx.transform.eulerAngles = m_TypedPowerData.m_ActivateFxEulerAngle;
		m_ToadElement = activateFx.GetComponent<ToadElement>();
		m_ToadElement.OnTarget += OnTarget;
		m_ToadElement.Init(m_TypedPowerData.m_MaxDuration, m_TypedPowerData.m_MaxJumpingY, mCaster.transform, m_TypedPowerData.m_YAnimationCurve);
		 
		InitAttackCooldown();
	}

	void InitAttackCooldown()
	{
		if(m_WaitBeforeAttack != null)
		{
			StopCoroutine(m_WaitBeforeAttack);
			m_WaitBeforeAttack = null;
		}
		m_WaitBeforeAttack = StartCoroutine("WaitBeforeAttack");
	}

	IEnumerator WaitBeforeAttack()
	{
		float time = 0f;
		// The count still equals the configured value only before the first landing. By default,
		// the first jump therefore waits 2.75 s and later jumps wait 0.75 s.
		float neededTime = m_JumpCount != m_TypedPowerData.m_JumpCount ? m_TypedPowerData.m_AttackCooldown : m_TypedPowerData.m_FirstAttackDelay;

		while(time < neededTime)
		{
			time += Time.deltaTime;
			yield return null;
		}

		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_JumpSfx);

		SetNextTarget();
	}
	 
	void OnTarget()
	{
		BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_LandSfx);

		// The caster is moved to each landing spot, so it reappears where the toad last landed.
		mCaster.transform.position = m_ToadElement.Position;
		PlayPowerFX(m_TypedPowerData.m_LandingFx, m_ToadElement.Position, Vector3.zero, m_TypedPowerData.m_LandingFxDuration, -1f);
		PlayPowerFX(m_TypedPowerData.m_SmokeRingFx, m_ToadElement.Position, Vector3.zero, m_TypedPowerData.m_SmokeRingFxDuration, -1f);
		HitEnemies();

		// With 3 jumps the count goes 2, 1, 0, and the third landing forces the power done. A
		// configured count of 1 or less ends the power on the first landing.
		m_JumpCount--;
		if(m_JumpCount > 0)
		{
			InitAttackCooldown();
		}
		else
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(m_TypedPowerData.GenericData.PowerID);
		}
	}

	void HitEnemies()
	{
		List<CharacterController> enemyList = CombatEnemyUtil.GetCharactersInRange(m_ToadElement.Position, m_TypedPowerData.m_AttackRadius, ENEMY_LAYER_MASK);

		CharacterController enemy;
		for(int i = 0, count = enemyList.Count; i < count; i++)
		{
			enemy = enemyList[i];
			enemy.ReceiveHit(m_HitData);
			// Only enemies that survive the hit get squashed.
			if(enemy.HP > 0)
			{
				AddSquashEffect(enemyList[i]);
			}
		}
	}

	void AddSquashEffect(CharacterController a_Enemy)
	{
		SquishedEffect alreadyExistingEffect = a_Enemy.gameObject.GetComponent<SquishedEffect>();
		// If an effect from the same caster already exists, it is reset instead of a second one
		// being added; an effect from another caster leads to a new one.
		if(alreadyExistingEffect != null && alreadyExistingEffect.Caster == this.mCaster)
		{
			alreadyExistingEffect.Reset();
		}
		else
		{
			StatusEffectData effectData = new StatusEffectData();
			effectData.m_Caster = mCaster;
			effectData.m_Duration = GetDuration();
			effectData.m_PowerColor = mPowerData.PowerColor;
			effectData.m_PowerElement = mPowerData.m_PowerElement;
			effectData.m_StatusClass = typeof(SquishedEffect);

			// AddStatusEffect can return null; only a returned effect is recorded and initialized,
			// so ManagePowerDone ends only those.
			alreadyExistingEffect = a_Enemy.AddStatusEffect<SquishedEffect>(mPowerData.PowerColor);
			if(alreadyExistingEffect != null)
			{
				m_SquishedEffectList.Add(alreadyExistingEffect);
				alreadyExistingEffect.Init(effectData);
			}
		}
	}

	void SetNextTarget()
	{
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(m_ToadElement.Position, m_EnemyTargetedList);

		if(closestEnemy != null)
		{
			m_ToadElement.SetTarget(closestEnemy.Position);
		}
		else
		{
			// With no enemy found, the toad hops one unit along its own forward.
			m_ToadElement.SetTarget(m_ToadElement.Position + m_ToadElement.transform.forward);
		}
	}

	void CasterDisappear(bool a_IsEnabled)
	{
		if(mCaster != null)
		{
			mCaster.VisualTransform.gameObject.SetActive(a_IsEnabled);
			mCaster.IsListeningInput = a_IsEnabled;
			if(a_IsEnabled)
			{
				mCaster.EnablePhysics();
				mCaster.IsInvincible = false;
			}
			else
			{
				mCaster.DisablePhysics();
				mCaster.IsInvincible = true;
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		CasterDisappear(true);
		if(m_WaitBeforeAttack != null)
		{
			StopCoroutine(m_WaitBeforeAttack);
			m_WaitBeforeAttack = null;
		}
		if(m_ToadElement != null)
		{
			m_ToadElement.OnTarget -= OnTarget;
			m_ToadElement = null;
		}

		if(m_SquishedEffectList != null)
		{
			for(int i = 0, count = m_SquishedEffectList.Count; i < count; i++)
			{
				// A destroyed Unity object evaluates to false, so effects removed in the meantime
				// are skipped.
				if(m_SquishedEffectList[i])
				{
					m_SquishedEffectList[i].EndEffect();
				}
			}
			m_SquishedEffectList.Clear();
			m_SquishedEffectList = null;
		}

		if(m_EnemyTargetedList != null)
		{
			m_EnemyTargetedList.Clear();
			m_EnemyTargetedList = null;
		}
	}
}
