/*
 * Drops a gong at the enemy closest to the caster, or at a random point around the caster when
 * there is none, and pulses shockwaves from it. Cast stores the typed data and hands UnleashPower
 * to the caster as a callback. UnleashPower spawns the gong and starts SendShockWave. After the
 * fade wait, the coroutine counts down its waves: every wave stuns enemies near the gong and
 * shakes the camera, and only the last one also deals damage, with a bigger shake. ManagePowerDone
 * stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LongGongPower : Power
{
	private const float FINAL_SHOCKWAVE_DELAY = 2f;
	private const float SHOCKWAVE_DELAY = 1f;

	/// <summary>
	/// Set in Cast; UnleashPower and the coroutine dereference it, so Cast must run first.
	/// </summary>
	private LongGongData m_TypedPowerData;

	private PlayingFX m_LongGongFX;
	private CombatCamera m_Cam;
	/// <summary>
	/// Waves still to send; a value of 1 marks the final, damaging wave.
	/// </summary>
	private int m_shocWaveCounter;

	#region Activation

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as LongGongData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower, null);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_Cam = CombatManager.Instance.GetCombatCamera;	
		// The gong lives for the power duration plus the fade wait, which is the delay
		// SendShockWave spends before its first wave.
		m_LongGongFX = PlayPowerFX(m_TypedPowerData.m_LongGongFX, GetRandomPosition(), Vector3.right, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), m_TypedPowerData.m_WantDissolveSpawnIn);
		GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_AppearSFX, m_LongGongFX.transform.position);
		StartCoroutine(SendShockWave());
	}

	private Vector3 GetRandomPosition()
	{
		Vector3 spawnPosition;
		CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(mCaster.transform.position, null, true);
		// set spawn point
		if(closestEnemy != null)
		{
			// The gong lands on the nearest enemy, so that enemy is always inside the stun and
			// damage radii.
			spawnPosition = closestEnemy.transform.position;
		}
		else
		{
			spawnPosition = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform, m_TypedPowerData.m_Radius);
		}
		return spawnPosition;
	}

	private IEnumerator SendShockWave()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_WaitingTimeFadeParticules);

		// Truncated division: a 10 s duration at 3 s intervals gives 3 waves (two plain, then the
		// final). A duration shorter than the interval gives 0, so the loop never runs and nothing
		// is stunned or damaged.
		m_shocWaveCounter = (int)(GetDuration()/ m_TypedPowerData.m_FreqenceNoise);

		while(m_shocWaveCounter > 0)
		{
			if(m_shocWaveCounter == 1)
			{
				// With the defaults (1 s, strength 3, multiplier 1.5), the final shake lasts 1.5 s
				// at strength 4.5.
				AddCameraShake(m_TypedPowerData.m_BigShakeMultiplier);
				PlayPowerFX(m_TypedPowerData.m_FinalShockWaveFX, m_LongGongFX.transform.position, m_LongGongFX.transform.forward, FINAL_SHOCKWAVE_DELAY);
				// Damage only happens here, on the last wave.
				ApplayDamage();
				// Apply Stun effect
				ApplyStunEffect();
				// Sound Final Shockwave
				GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_FinalShockWaveSFX, m_LongGongFX.transform.position);
			}
			else
			{
				// A multiplier of 1 keeps the base shake for plain waves.
				AddCameraShake(1f);
				PlayPowerFX( m_TypedPowerData.m_ShockWaveFX, m_LongGongFX.transform.position, m_LongGongFX.transform.forward, SHOCKWAVE_DELAY );
				// Apply Stun effect
				ApplyStunEffect();
				// Sound Shockwave
				GameAudioManager.Instance.Play3DSound(m_TypedPowerData.m_SendNoiseSFX, m_LongGongFX.transform.position);
			}

			m_shocWaveCounter--;
			// The coroutine also waits one interval after the final wave before it ends.
			yield return new WaitForSeconds( m_TypedPowerData.m_FreqenceNoise );
		}
	}

	private void AddCameraShake(float aMultiplier)
	{
		if(m_Cam != null)
		{
			// Both the shake duration and its strength scale by the same multiplier.
			m_Cam.AddCameraShake(new CamShake(m_TypedPowerData.m_ShakeDuration * aMultiplier, m_TypedPowerData.m_CameraShakeStrenght * aMultiplier, 1f));
		}
	}

	private void ApplyStunEffect()
	{
		// Stun uses its own radius, separate from the damage radius.
		List<CharacterController> gameEnemies = CombatEnemyUtil.GetEnemiesInRange( m_LongGongFX.transform.position, m_TypedPowerData.m_StunRadius );

		if (gameEnemies != null)
		{
			// One StatusEffectData is built and shared by every stunned enemy, with its duration
			// adjusted by the power color.
			StatusEffectData statusData		= new StatusEffectData();
			statusData.m_Duration			= PowerUtil.GetEffect(m_TypedPowerData.m_StunDuration, mPowerData.PowerColor);
			statusData.m_StatusClass		= typeof(StunnedEffect);
			statusData.m_PowerColor			= mPowerData.PowerColor;
			statusData.m_PowerElement		= mPowerData.m_PowerElement;

			for (int i = 0; i < gameEnemies.Count; i++)
			{
				// When AddStatusEffect returns null, that enemy gets no stun.
				StunnedEffect effect = gameEnemies[i].AddStatusEffect<StunnedEffect>(mPowerData.PowerColor);
				if( effect != null )
				{
					effect.Init(statusData);
				}
			}
		}
	}

	private void ApplayDamage()
	{
		List<CharacterController> gameEnemies = CombatEnemyUtil.GetEnemiesInRange( m_LongGongFX.transform.position, m_TypedPowerData.m_GongShockWaveRadius );

		if (gameEnemies != null)
		{
			// The hit combines the flat base damage with an attack-power percentage.
			HitData hitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
			hitData.PowerColor = mPowerData.PowerColor;
			hitData.AttackPowerPercent = m_TypedPowerData.m_APDamage;

			for (int i = 0; i < gameEnemies.Count; i++)
			{
				gameEnemies[i].ReceiveHit(hitData);
			}
		}
	}

	#endregion

	#region Polling
	protected override void ManagePowerDone(bool a_IsPowerCanceled) 
	{
		// Stops the wave loop so no more shockwaves fire after the power ends.
		StopAllCoroutines();

		// The camera shake is cut only on cancel; on normal completion it runs out by itself.
		if (a_IsPowerCanceled && m_Cam != null)
		{
			m_Cam.StopCamShake();
		}
	}
	#endregion
}
