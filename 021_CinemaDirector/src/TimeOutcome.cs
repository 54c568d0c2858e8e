/*
 * Runs a timed outcome phase that recharges power and speeds up the caster. ActivateEffects starts
 * the loop sound, a trail parented to the caster, a move speed effect and two coroutines. While
 * m_RechargePowerActive is set, CoroutineUpdate adds power every frame. DisplayScreen shows the
 * feedback screen once the manager's remaining behavior time has passed. After the recharge
 * duration, Fadeout stops charging and fades the trail, the sound and the screen. ManagePhaseDone
 * hides the screen, stops both coroutines and the sound, and ends the speed effect only when the
 * phase is canceled.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class TimeOutcome : ComboPowerOutcome
{
	private TimeOutcomeData m_TypedData;

	private PlayingFX m_TrailFX;

	private AudioObject m_Loop_SFX;

	private float m_RechargeRate;

	private bool m_RechargePowerActive;

	private Animator m_TimeScreenAnimator;

	private ChangeMoveSpeedEffect m_SpeedEffect;

	/// <summary>
	/// Trigger hashes are computed once, so each SetTrigger call skips the string lookup.
	/// </summary>
	private static int COMBO_EFFECT_IN = Animator.StringToHash("ComboEffect_IN");

	private static int COMBO_EFFECT_OUT = Animator.StringToHash("ComboEffect_OUT");

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		this.m_TypedData = (aPhaseData as TimeOutcomeData);
	}

	public override void ActivateEffects()
	{
		base.StartCoroutine("Fadeout");
		base.StartCoroutine("DisplayScreen");
		this.m_Loop_SFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(this.m_TypedData.m_OutcomeLoop_SFX, 1f, 0f);
		this.m_TrailFX = this.PlayComboFX(this.m_TypedData.m_TrailFX, this.m_Caster.transform.position, Vector3.zero, this.m_TypedData.m_RechargePowerDuration + this.m_TypedData.m_TrailFadeoutDuration, this.m_TypedData.m_RechargePowerDuration);
		this.m_TrailFX.transform.SetParent(this.m_Caster.transform, true);
		// The manager's rate sum is read once here at activation, so later changes to the sum do
		// not affect this phase.
		this.m_RechargeRate = MonoSingleton<ComboPowerManager>.Instance.RechargeRateSum;
		this.m_RechargePowerActive = true;
		this.AddSpeedEffect();
	}

	private IEnumerator DisplayScreen()
	{
		yield return new WaitForSeconds(MonoSingleton<ComboPowerManager>.Instance.BehaviorRemainingTime);
		Coroutine<UIScreen> screenLoadCoroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.PowerComboTimeOutcomeFeedback].m_Screen);
		yield return screenLoadCoroutine.coroutine;
		// Stored so Fadeout can play the out trigger; if Fadeout runs before the screen has
		// loaded, this is still null and the out trigger is skipped.
		this.m_TimeScreenAnimator = screenLoadCoroutine.Value.GetComponentInChildren<Animator>();
		if (this.m_TimeScreenAnimator != null)
		{
			this.m_TimeScreenAnimator.SetTrigger(TimeOutcome.COMBO_EFFECT_IN);
		}
		yield break;
	}

	protected override void CoroutineUpdate()
	{
		base.CoroutineUpdate();
		if (this.m_RechargePowerActive)
		{
			// Each frame adds rate sum times per-second amount times frame time, e.g. 1 x 0.25 x
			// 0.02 = 0.005. That comes to 0.25 per second and 5 over the default 20 seconds.
			MonoSingleton<PowerActivationManager>.Instance.ChargePower(this.m_RechargeRate * this.m_TypedData.m_RechargePowerPerSec * Time.deltaTime);
		}
	}

	private void AddSpeedEffect()
	{
		this.m_SpeedEffect = this.m_Caster.GetComponent<ChangeMoveSpeedEffect>();
		if (this.m_SpeedEffect != null)
		{
			this.m_SpeedEffect.EndEffect();
		}
		this.m_SpeedEffect = this.m_Caster.AddStatusEffect<ChangeMoveSpeedEffect>(this.m_PowerData.PowerColor, true);
		if (this.m_SpeedEffect != null)
		{
			ChangeMoveSpeedEffectData changeMoveSpeedEffectData = new ChangeMoveSpeedEffectData();
			changeMoveSpeedEffectData.m_Caster = this.m_Caster;
			changeMoveSpeedEffectData.SpeedMultiplier = PowerUtil.GetEffect(this.m_TypedData.m_SpeedEffectRatio, this.m_PowerData.PowerColor);
			changeMoveSpeedEffectData.m_Duration = this.m_TypedData.m_RechargePowerDuration;
			changeMoveSpeedEffectData.m_StatusClass = typeof(ChangeMoveSpeedEffect);
			changeMoveSpeedEffectData.m_PowerColor = this.m_PowerData.PowerColor;
			changeMoveSpeedEffectData.m_PowerElement = this.m_PowerData.m_PowerElement;
			this.m_SpeedEffect.Init(changeMoveSpeedEffectData);
		}
	}

	private IEnumerator Fadeout()
	{
		yield return new WaitForSeconds(this.m_TypedData.m_RechargePowerDuration);
		this.m_RechargePowerActive = false;
		this.m_TrailFX.FadeAndAddToPool(this.m_TypedData.m_TrailFadeoutDuration);
		if (this.m_Loop_SFX != null)
		{
			this.m_Loop_SFX.FadeOut(this.m_TypedData.m_TrailFadeoutDuration);
		}
		if (this.m_TimeScreenAnimator != null)
		{
			this.m_TimeScreenAnimator.SetTrigger(TimeOutcome.COMBO_EFFECT_OUT);
		}
		yield break;
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.PowerComboTimeOutcomeFeedback].m_Screen);
		base.StopAllCoroutines();
		if (this.m_Loop_SFX != null)
		{
			this.m_Loop_SFX.Stop();
			this.m_Loop_SFX = null;
		}
		// On normal completion the speed effect is left to run out its own duration.
		if (aIsPhaseCanceled && this.m_SpeedEffect != null)
		{
			this.m_SpeedEffect.EndEffect();
			this.m_SpeedEffect = null;
		}
	}
}
