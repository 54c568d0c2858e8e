/*
 * A self-targeted power that shrinks its caster for the power's duration. Cast stores the typed
 * data and hands UnleashPower to the caster as the callback. UnleashPower plays two FX, then
 * starts two independent timers: one applies a ShrinkEffect after the configured delay, and the
 * other plays a warning sound near the end of the duration. If the power is canceled, any
 * ShrinkEffect still on the caster is ended early.
 */
using System.Collections;
using BelmeZa;
using UnityEngine;

public class MinifySurprisePower : Power
{
	private const string ACTIVATION_SOUND = "MinifySurprise_SFX";
	private const string WARNING_SOUND = "MinifySurprise_Warning_SFX";
	private const string REGROW_SOUND = "MinifySurprise_V2_SFX";

	private MinifySurpriseData m_TypedPowerData;

	public override void Cast()
	{
		m_TypedPowerData = mPowerData.SpecificData as MinifySurpriseData;
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower()
	{
		base.UnleashPower();
		// Both FX outlive the power by m_WaitingTimeFadeParticules, so they have time to fade
		// after the duration ends.
		PlayPowerFX(m_TypedPowerData.m_ActivationFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		PlayingFX playingFx = PlayPowerFX(m_TypedPowerData.m_BlueGlowFX, mCaster.transform.position, Vector3.zero, GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules, GetDuration(), false);
		// Only the blue glow is parented to the caster, so it follows them. The activation FX
		// stays where it was spawned.
		playingFx.SetParent(mCaster.transform);
		StartCoroutine(ApplyShrinkEffect());
		StartCoroutine(WaitAndSpawnWarning());
	}

	private IEnumerator ApplyShrinkEffect()
	{
		yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeShrinkAndGrowth);
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(ACTIVATION_SOUND, mCaster.transform);
		// The shrink and its sound only start after m_DelayBeforeShrinkAndGrowth. A null result
		// means the status could not be added, and then no data is initialised.
		ShrinkEffect shrinkEffect = mCaster.AddStatusEffect<ShrinkEffect>(mPowerData.PowerColor, true);
		if (shrinkEffect != null)
		{
			ShrinkEffectData shrinkEffectData = new ShrinkEffectData();
			shrinkEffectData.m_Duration = GetDuration();
			shrinkEffectData.m_Target = mCaster;
			// The same delay is passed on to the effect itself. The regrow sound and the
			// warning-wave FX travel with it, so the effect can play them on growth.
			shrinkEffectData.m_Delay = m_TypedPowerData.m_DelayBeforeShrinkAndGrowth;
			shrinkEffectData.m_DefenseMultiplier = GetEffect(m_TypedPowerData.m_DefenseMultiplier);
			shrinkEffectData.m_SpeedMultiplier = m_TypedPowerData.m_SpeedMultiplier;
			shrinkEffectData.m_ScaleMultiplier = m_TypedPowerData.m_ScaleMultiplier;
			shrinkEffectData.m_ScaleSpeed = m_TypedPowerData.m_ScaleSpeed;
			shrinkEffectData.m_GrowFx = m_TypedPowerData.m_WarningWavesFX;
			shrinkEffectData.m_PoolName = "Power";
			shrinkEffectData.m_SoundToPlay = REGROW_SOUND;
			shrinkEffectData.m_StatusClass = typeof(ShrinkEffect);
			shrinkEffectData.m_PowerColor = mPowerData.PowerColor;
			shrinkEffectData.m_PowerElement = mPowerData.m_PowerElement;
			ShrinkEffectData data = shrinkEffectData;
			shrinkEffect.Init(data);
		}
	}

	private IEnumerator WaitAndSpawnWarning()
	{
		// Waits D × (1 − m_WarningSpawnDelay). For example, D = 10 and a delay factor of 0.2 give
		// 10 − 2 = 8 seconds, so the warning sounds 2 seconds before the end.
		yield return new WaitForSeconds(GetDuration() - GetDuration() * m_TypedPowerData.m_WarningSpawnDelay);
		MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(WARNING_SOUND, mCaster.transform);
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled)
	{
		// Only a cancellation ends the shrink here. On normal completion the ShrinkEffect runs out
		// on its own m_Duration.
		if (a_IsPowerCanceled && mCaster != null)
		{
			ShrinkEffect shrinkEffect = mCaster.GetComponent<ShrinkEffect>();
			if (shrinkEffect != null)
			{
				mCaster.GetComponent<ShrinkEffect>().EndEffect();
			}
		}
	}
}
