/*
 * A power that places a rain cloud over the fight, heals the caster over time and slows enemies
 * inside the rain. The rain goes to the current combat zone's centre when a fight is running,
 * otherwise to the caster. The cloud and impact FX follow the caster. The loop sound rides on the
 * rain FX and fades out during the final second. The slow is handed to the EffectZone on the rain
 * FX, and ManagePowerDone clears that zone's statuses.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class MonsoonStormPower : Power
{
	private const string LOOP_SFX = "MagicLoop_SFX";
	private const float SLOW_FX_ANGLE = 270f;
	private const float SLOW_FX_Y_OFFSET = 0.1f;
	private const float SOUND_FADE_TIME_OFFSET = 1f;

	private MonsoonStormData m_TypedPowerData;
	private AudioObject m_AudioObj;
	private PlayingFX m_CloudFX;
	private PlayingFX m_RainFX;
	private PlayingFX m_WeaponFloorImpactFX;
	private EffectZone m_EffectZone;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as MonsoonStormData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		m_CloudFX = PlayPowerFX(m_TypedPowerData.m_CloudFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_CloudFX.SetParent(mCaster.transform);
		m_WeaponFloorImpactFX = PlayPowerFX(m_TypedPowerData.m_WeaponFloorImpactFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_WeaponFloorImpactFX.SetParent(mCaster.transform);
		// The rain is not parented, so it stays at the chosen spot while the caster moves.
		m_RainFX = PlayPowerFX(m_TypedPowerData.m_RainFX, GetRainSpawnPosition(), Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		m_AudioObj = MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent("MagicLoop_SFX", m_RainFX.transform);
		if (m_AudioObj != null)
		{
			m_AudioObj.SetPlayingCompleteCallback(delegate
			{
				m_AudioObj = null;
			});
		}
		StartCoroutine(FadeSoundAfterTime());
		ApplyHealEffect();
		ApplySlowToEnemies();
	}

	private Vector3 GetRainSpawnPosition()
	{
		Vector3 result = mCaster.transform.position;
		if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing)
		{
			// During a fight, the rain is centred on the combat zone rather than on the caster.
			result = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.position;
		}
		return result;
	}

	private void ApplyHealEffect()
	{
		HealEffect healEffect = mCaster.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);
		if (healEffect != null)
		{
			HealEffectData healEffectData = new HealEffectData(0);
			// Each tick heals m_HealTickAmountPercent, every m_HealTickFrequency seconds, for the
			// power's duration.
			healEffectData.m_Percentage = m_TypedPowerData.m_HealTickAmountPercent;
			healEffectData.m_Tick = m_TypedPowerData.m_HealTickFrequency;
			healEffectData.m_Duration = GetDuration();
			healEffectData.m_Color = Color.blue;
			healEffectData.m_Caster = mCaster;
			healEffectData.m_StatusClass = typeof(HealEffect);
			healEffectData.m_PowerColor = mPowerData.PowerColor;
			healEffectData.m_PowerElement = mPowerData.m_PowerElement;
			HealEffectData data = healEffectData;
			healEffect.Init(data);
		}
	}

	private void ApplySlowToEnemies()
	{
		m_EffectZone = m_RainFX.GetComponent<EffectZone>();
		// The zone's collision sampler is switched on before the status is added, so it can detect
		// enemies inside the rain.
		m_EffectZone.m_CollisionSampler.gameObject.SetActive(true);
		ChangeGlobalSpeedEffectData changeGlobalSpeedEffectData = new ChangeGlobalSpeedEffectData();
		changeGlobalSpeedEffectData.m_Duration = GetDuration();
		// m_SlowAmout is negative by default (−0.25) and goes through GetNegatifEffect before
		// becoming the speed multiplier.
		changeGlobalSpeedEffectData.m_SpeedMultiplier = GetNegatifEffect(m_TypedPowerData.m_SlowAmout);
		changeGlobalSpeedEffectData.m_SlowFX = m_TypedPowerData.m_SlowFX;
		changeGlobalSpeedEffectData.m_PoolName = "Power";
		// The slow FX on each enemy is rotated 270° around X and raised 0.1 units.
		changeGlobalSpeedEffectData.m_SlowFXLocalEulerAngle = new Vector3(270f, 0f, 0f);
		changeGlobalSpeedEffectData.m_SlowFXLocalPosition = new Vector3(0f, 0.1f, 0f);
		changeGlobalSpeedEffectData.m_Color = Color.yellow;
		changeGlobalSpeedEffectData.m_PowerColor = mPowerData.PowerColor;
		changeGlobalSpeedEffectData.m_StatusClass = typeof(ChangeGlobalSpeedEffect);
		ChangeGlobalSpeedEffectData data = changeGlobalSpeedEffectData;
		m_EffectZone.AddStatus(data);
	}

	private IEnumerator FadeSoundAfterTime()
	{
		// Fading begins 1 second before the power's duration ends.
		yield return new WaitForSeconds(GetDuration() - 1f);
		while (m_AudioObj != null && m_AudioObj.volume > 0f)
		{
			// Volume drops by 1 per second of frame time. A sound at volume 1 reaches 0 in about
			// the remaining second. The loop stops early if the sound completes and its reference
			// is cleared.
			m_AudioObj.volume -= Time.deltaTime;
			yield return null;
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		if (m_EffectZone != null)
		{
			m_EffectZone.ClearAllStatuses();
		}
	}
}
