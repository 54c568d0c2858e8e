/*
 * A power that makes every targetable enemy take more damage, and ends early once they are all
 * dead. UnleashPower plays the activation sound with a fading coroutine, builds one vulnerability
 * status shared by all enemies, snapshots the enemy list and applies the status. Enemies that
 * reject the status are dropped from the list. OnHitEnemy removes killed enemies, and an empty
 * list forces the power done, checked either on a kill or 4 seconds after unleash. Cancellation
 * ends the status on the tracked enemies. Normal completion stops the sound and lets the
 * activation FX particles wind down.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class MothSwarmPower : Power
{
	private const string FADE_ACTIVATE_SOUND = "FadeActivateSound";
	private const float MOTHFX_LIFETIME = 4f;
	private PlayingFX m_ActivationFX;
	/// <summary>
	/// Guards against subscribing OnHitEnemy more than once per unleash.
	/// </summary>
	private bool m_IsActionAdded;

	private MothSwarmData m_TypedPowerData;
	private List<CharacterController> m_EnemiesOnScreen;
	private AudioObject m_AudioObj;
	private ReceivedDamageModifierEffectData m_VulnerabilityData;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as MothSwarmData;
		SetPowerData(mPowerData);
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_IsActionAdded = false;
		// Stopping by name first prevents two fades running on the same sound if the power is
		// unleashed again. The string form only stops coroutines started by name.
		StopCoroutine("FadeActivateSound");
		m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedPowerData.m_ActivationSound, mCaster.transform);
		if (m_AudioObj != null)
		{
			m_AudioObj.SetPlayingCompleteCallback(delegate
			{
				m_AudioObj = null;
			});
		}
		StartCoroutine("FadeActivateSound");
		ReceivedDamageModifierEffectData receivedDamageModifierEffectData = new ReceivedDamageModifierEffectData();
		receivedDamageModifierEffectData.m_Duration = GetDuration();
		receivedDamageModifierEffectData.VulnerabilityFX = m_TypedPowerData.m_VulnerabilityFX;
		receivedDamageModifierEffectData.PoolName = "Power";
		receivedDamageModifierEffectData.mFlatDamage = m_TypedPowerData.m_FlatBaseDamage;
		// The same data object is passed to every enemy's effect in ApplyEffect.
		receivedDamageModifierEffectData.DamageReduction = GetEffect(m_TypedPowerData.m_VulnerabilityPercent);
		receivedDamageModifierEffectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
		receivedDamageModifierEffectData.m_PowerColor = mPowerData.PowerColor;
		receivedDamageModifierEffectData.m_PowerElement = mPowerData.m_PowerElement;
		m_VulnerabilityData = receivedDamageModifierEffectData;
		m_ActivationFX = PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_ActivationFX.SetParent(mCaster.transform);
		PlayPowerFX(m_TypedPowerData.m_MothFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		GetEnemiesOnScreen();
		ApplyEffect();
		StartCoroutine(CheckForcePowerDone());
	}

	private IEnumerator CheckForcePowerDone()
	{
		yield return new WaitForSeconds(4f);
		// Covers the case where no enemy was affected or all died before any kill reached
		// OnHitEnemy. The power is then forced done after 4 seconds.
		if (m_EnemiesOnScreen.Count == 0)
		{
			MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
		}
	}

	private IEnumerator FadeActivateSound()
	{
		float time = 0f;
		// Worked example: a duration of 10 and a buffer of 1 give a 9-second fade. At 4.5 seconds,
		// ratio is 0.5 and volume is half its starting level.
		float timeNeeded = GetDuration() - m_TypedPowerData.m_LoopingSfxTimeBuffer;
		float ratio = 0f;
		float initialVolume = (m_AudioObj != null) ? m_AudioObj.volume : 0f;
		while (ratio <= 1f && m_AudioObj != null)
		{
			time += Time.deltaTime;
			ratio = time / timeNeeded;
			// Ratio is clamped at 1, so volume never goes below 0 even on the last frame.
			m_AudioObj.volume = initialVolume - ((ratio <= 1f) ? ratio : 1f) * initialVolume;
			yield return 0;
		}
		// Forces silence and stops the sound when the fade finishes while the sound still exists.
		if (m_AudioObj != null)
		{
			m_AudioObj.volume = 0f;
			m_AudioObj.Stop();
		}
	}

	private void GetEnemiesOnScreen()
	{
		m_EnemiesOnScreen = CombatEnemyUtil.GetTargetableEnemyList();
	}

	private void ApplyEffect()
	{
		for (int i = 0; i < m_EnemiesOnScreen.Count; i++)
		{
			// A null result means the enemy could not take the status.
			ReceivedDamageModifierEffect receivedDamageModifierEffect = m_EnemiesOnScreen[i].AddStatusEffect<ReceivedDamageModifierEffect>(mPowerData.PowerColor, false);
			if (receivedDamageModifierEffect != null)
			{
				receivedDamageModifierEffect.Init(m_VulnerabilityData);
				if (!m_IsActionAdded)
				{
					// Subscribes only after at least one enemy was affected. With no affected
					// enemies, only the 4-second check can end the power.
					mCaster.OnHitEnemy += OnHitEnemy;
					m_IsActionAdded = true;
				}
			}
			else
			{
				m_EnemiesOnScreen.RemoveAt(i);
				// Steps back so the element shifted into slot i is not skipped.
				i--;
			}
		}
	}

	private void OnHitEnemy(GameObject aEnemy, HitData aDamage)
	{
		CharacterController enemy = aEnemy.GetComponent<EnemyController>();
		if (enemy.IsDead())
		{
			// Only hits that kill a tracked enemy shrink the list.
			m_EnemiesOnScreen.Remove(enemy);
			if (m_EnemiesOnScreen.Count == 0)
			{
				MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		StopCoroutine("FadeActivateSound");
		if (mCaster != null)
		{
			mCaster.m_PowerElement = null;
		}
		// A cancel strips the vulnerability from enemies right away. A normal finish leaves each
		// effect to expire on its own duration.
		if (a_IsPowerCanceled)
		{
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			if (m_EnemiesOnScreen != null)
			{
				for (int i = 0; i < m_EnemiesOnScreen.Count; i++)
				{
					ReceivedDamageModifierEffect damageModifier = m_EnemiesOnScreen[i].GetComponent<ReceivedDamageModifierEffect>();
					if (damageModifier != null)
					{
						damageModifier.EndEffect();
					}
				}
			}
		}
		else
		{
			if (m_AudioObj != null)
			{
				m_AudioObj.Stop();
			}
			MonoSingleton<CoroutineManager>.Instance.StopCoroutine(WaitUntilDone());
			// Runs on the CoroutineManager singleton rather than on this power.
			MonoSingleton<CoroutineManager>.Instance.StartCoroutine(WaitUntilDone());
		}
		if ((bool)mCaster)
		{
			mCaster.OnHitEnemy -= OnHitEnemy;
		}
	}

	private IEnumerator WaitUntilDone()
	{
		float time = 0f;
		// Stops the activation FX emitting, then waits the fade time so the remaining particles
		// can play out.
		MonoSingleton<FXManager>.Instance.StopParticleEmitters(m_ActivationFX.gameObject, false);
		while (time < m_TypedPowerData.m_WaitingTimeFadeParticules)
		{
			time += Time.deltaTime;
			yield return 0;
		}
	}
}
