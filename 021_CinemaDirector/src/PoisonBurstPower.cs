/*
 * Casts a poison burst around the caster. Cast reads the typed data and hands UnleashPower to the
 * caster as its callback. UnleashPower plays the activation effect and places m_NbPulses pulse
 * points evenly on a circle around the caster. Each point gets its own SpawnSplash coroutine,
 * which waits, shows a splash, then damages and slows every enemy within the explosion radius. The
 * coroutines are kept in m_CoroutineList so ManagePowerDone can stop any that are still pending
 * when the power ends.
 */
using BelmeZa;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PoisonBurstPower : Power
{
	/// <summary>
	/// Used both as the wait between the splash appearing and the damage, and as the factor that
	/// enlarges the splash during that wait.
	/// </summary>
	private const float EXPLOSION_DMG_DELAY = 1.5f;

	private PoisonBurstData m_TypedPowerData;

	/// <summary>
	/// Splash scale recorded before enlarging it, and put back once the hits are dealt.
	/// </summary>
	private Vector3 m_BaseScale;

	private List<PlayingFX> m_FXSplashList;

	private List<PlayingFX> m_FxPulseList;

	private List<Coroutine> m_CoroutineList;

    public PoisonBurstPower()
    {
    }
    
	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as PoisonBurstData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}
	
	public override void UnleashPower()
	{
		base.UnleashPower();

		m_FxPulseList = new List<PlayingFX>();
		m_FXSplashList = new List<PlayingFX>();
		m_CoroutineList = new List<Coroutine>();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Activate", 1f, 0f);
		PlayPowerFX(m_TypedPowerData.m_FXActivate, mCaster.transform.position, Vector3.zero, 5f, -1f, false);
		SpawnAllPulse();
	}
	
	private void SpawnAllPulse()
	{
		// Full turn divided by the pulse count, for example 4 pulses gives about 1.5708 radians,
		// or 90 degrees, between points.
		float angleStep = 6.28318548f / (m_TypedPowerData.m_NbPulses);
		// A random offset inside one step turns the whole ring, so the points change each cast
		// while keeping even spacing.
		float axis = UnityEngine.Random.Range(0f, angleStep);

		MonoSingleton<GameAudioManager>.Instance.Play2DSound("SpawnPulse", 1f, 0f);
		for (int i = 0; i < m_TypedPowerData.m_NbPulses; i++)
		{
			// Point on the unit circle in the XZ plane, scaled to m_PulseRadius and then moved to
			// the caster's position.
			Vector3 pulsePosition = new Vector3(Mathf.Cos(angleStep * i + axis), 0f, Mathf.Sin(angleStep * i + axis));
			pulsePosition *= m_TypedPowerData.m_PulseRadius;
			pulsePosition += mCaster.transform.position;

			m_FxPulseList.Add(PlayPowerFX(m_TypedPowerData.m_FXPulse, pulsePosition, Vector3.zero, 5f, -1f, false));
			// Each coroutine gets its own copy of pulsePosition, so every splash stays at its own
			// point.
			m_CoroutineList.Add(StartCoroutine(SpawnSplash(pulsePosition)));
		}
	}
	
	private IEnumerator SpawnSplash(Vector3 aPulsePosition)
	{
		Vector3 spawnPos = aPulsePosition;
		yield return new WaitForSeconds(m_TypedPowerData.m_TimeBeforeSplash);
		PlayingFX fxSplash = PlayPowerFX(m_TypedPowerData.m_FXSplash, spawnPos, Vector3.zero, GetDuration(), -1f, false);
		m_BaseScale = fxSplash.transform.localScale;
		// Enlarged by 1.5 while the damage is pending, then set back to m_BaseScale after the
		// hits.
		fxSplash.transform.localScale *= EXPLOSION_DMG_DELAY;
		m_FXSplashList.Add(fxSplash);
		MonoSingleton<GameAudioManager>.Instance.Play2DSound("Splash", 1f, 0f);
		yield return new WaitForSeconds(EXPLOSION_DMG_DELAY);

		// Finds enemies within m_ExplosionRadius of this pulse point, filtered by the layer mask 1
		// << 16 (layer 16 only).
		List<CharacterController> ennemies = CombatEnemyUtil.GetEnemiesInRange(aPulsePosition, m_TypedPowerData.m_ExplosionRadius, null, 1 << 16);

		for (int i = 0; i < ennemies.Count; i++)
		{
			// A fresh HitData for each enemy, built from the flat damage, the attack power percent
			// and a MEDIUM strength.
			HitData hitData = new HitData(m_TypedPowerData.m_ExplosionFlatBaseDamage, mCaster, mPowerData.m_PowerElement);
			hitData.PowerColor = mPowerData.PowerColor;
			hitData.AttackPowerPercent = m_TypedPowerData.m_ExplosionAttackPowerPercent;
			hitData.HitStrength = EHitStrength.MEDIUM;

			ennemies[i].ReceiveHit(hitData);

			float stunDuration = GetEffect(m_TypedPowerData.m_PoisonDuration);
			// The slow only applies when AddStatusEffect returns an effect; on null the enemy
			// keeps the hit and gets no slow.
			ChangeGlobalSpeedEffect statusEffect = ennemies[i].AddStatusEffect<ChangeGlobalSpeedEffect>(mPowerData.PowerColor, false);

			if (statusEffect != null)
			{
				ChangeGlobalSpeedEffectData statusData = new ChangeGlobalSpeedEffectData();
				// The data value is negated, so for example 0.3 becomes a multiplier of -0.3.
				statusData.m_SpeedMultiplier = -m_TypedPowerData.m_SpeedModifierAttackPowerPercent;
				// GetEffect is applied once, to m_PoisonDuration.
				statusData.m_Duration = stunDuration;
				statusData.m_Caster = mCaster;
				statusData.m_Color = Color.green;
				statusData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
				statusData.m_PowerColor = mPowerData.PowerColor;
				statusData.m_PowerElement = mPowerData.m_PowerElement;
				statusEffect.Init(statusData);
			}
		}

		fxSplash.transform.localScale = m_BaseScale;
		yield return null;
	}
	
	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Stops this component's running coroutines. The loop below then stops each stored handle,
		// skips null entries, and drops the list.
		StopAllCoroutines();
		if (m_CoroutineList != null)
		{
			for (int i = 0; i < m_CoroutineList.Count; i++)
			{
				if (m_CoroutineList[i] != null)
					StopCoroutine(m_CoroutineList[i]);
			}
			m_CoroutineList.Clear();
			m_CoroutineList = null;
		}
	}
}
