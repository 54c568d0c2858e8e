/*
 * Heals the caster at once when the power is unleashed, then after a delay applies a regeneration
 * status effect. A looping sound and two caster-attached effects run for the power's duration.
 * Cast caches the typed data that UnleashPower, the heal coroutine and AddHealEffect all read, so
 * it must run first. ManagePowerDone stops the loop sound and ends whichever heal effect was
 * stored.
 */
using UnityEngine;
using System.Collections;
using ObreVik;
using BelmeZa;

public class RoyalBrawlPower : Power {
	private const string POWER_LOOP_SFX = "RoyalBrawlLoopSFX";
	private RoyalBrawlData mTypedPowerData;

	private PlayingFX m_ActivationFX;
	private PlayingFX m_GenericRiseUpCastingFX;
	private HealEffect m_HealEffect;
	private AudioObject m_LoopSFX;

	// Public methods
	public RoyalBrawlPower() : base() {}

	public override void Cast() {
		mTypedPowerData = mPowerData.SpecificData as RoyalBrawlData;
		// UnleashPower is handed to the caster as the callback, so everything after casting starts
		// from there.
		mCaster.CastPower(mPowerData.PowerID, UnleashPower);
	}

	public override void UnleashPower() {
		base.UnleashPower();

		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(POWER_LOOP_SFX);

		// The effect lives for the duration plus the fade wait, and parenting it to the caster
		// keeps it following the caster as it moves.
		m_ActivationFX = PlayPowerFX(mTypedPowerData.m_ActivateFX, mCaster.transform.position, 
		                             Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, 
		                             GetDuration(), false);
		m_ActivationFX.SetParent(mCaster.transform);
		
		m_GenericRiseUpCastingFX = PlayPowerFX(mTypedPowerData.m_GenericRiseUpCastingFX, mCaster.transform.position, 
		                                       Vector3.zero, GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, 
		                                       GetDuration(), false);

		// Tints the rise-up effect, which expects the effect object to carry an FXStartColor
		// component.
		m_GenericRiseUpCastingFX.GetComponent<FXStartColor>().SetColor(mTypedPowerData.m_GenericRiseUpCastingColor);

		m_GenericRiseUpCastingFX.SetParent(mCaster.transform);
		
		StartCoroutine(HealEffect());
	}

	private IEnumerator HealEffect() {
		// The instant heal of m_MaxHPPercent happens before the wait, and the regen effect only
		// starts after m_DelayOfRegularHeal seconds.
		mCaster.Heal(mTypedPowerData.m_MaxHPPercent, mPowerData.m_PowerElement, mPowerData.PowerColor);

		yield return new WaitForSeconds(mTypedPowerData.m_DelayOfRegularHeal);

		AddHealEffect(mCaster);
	}

	private void AddHealEffect(CharacterController aCharacter) {
		m_HealEffect = aCharacter.GetComponent<HealEffect>();
		// A heal effect from this same caster is reset instead of stacking a second one. A heal
		// effect from another caster takes the else branch, and a new effect is added.
		if(m_HealEffect != null && m_HealEffect.Caster == mCaster.gameObject) {
			m_HealEffect.Reset();
		} else {
			m_HealEffect = aCharacter.AddStatusEffect<HealEffect>(mPowerData.PowerColor, true);

			if(m_HealEffect != null) {
				HealEffectData healEffectData = new HealEffectData(mTypedPowerData.m_RegenRatio, 
				                                                   mTypedPowerData.m_RegenFrequency, 0.0f);
				healEffectData.m_Duration = GetDuration();
				healEffectData.m_Caster = mCaster;
				healEffectData.m_StatusClass = typeof(HealEffect);
				healEffectData.m_WantFX = true;
				healEffectData.m_StatusEffectFX = mTypedPowerData.m_HitFX;
				healEffectData.m_WantSFX = true;
				healEffectData.m_SFX = "RoyalBrawlSpawnBandaids";
				healEffectData.m_PowerColor = mPowerData.PowerColor;
				healEffectData.m_PowerElement = mPowerData.m_PowerElement;

				m_HealEffect.Init(healEffectData);
			}
		}
	}

	protected override void ManagePowerDone(bool a_IsPowerCanceled) {
		if(m_LoopSFX != null) {
			// Ends the stored effect even when it was an existing one that was only reset.
			m_LoopSFX.Stop(2.0f);
		}
		if(m_HealEffect != null) {
			m_HealEffect.EndEffect();
		}
	}
}
