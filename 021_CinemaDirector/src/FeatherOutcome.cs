/*
 * Gives the caster feathered wings for m_FeatheredWingsDuration. It attaches wing and in-out
 * effects to the spine bone, a trail to the caster, and a speed status effect, and fires the
 * wings' Dash trigger whenever the caster enters the dash state. A coroutine waits out the wings'
 * duration, then fires the Out trigger, replays the in-out effect and fades the trail.
 * ManagePhaseDone stops that coroutine and removes the dash hook.
 */
using BelmeZa;
using System.Collections;
using UnityEngine;

public class FeatherOutcome : ComboPowerOutcome
{
	private FeatherOutcomeData m_TypedData;

	private PlayingFX m_FeatherWingsFX;

	private PlayingFX m_FeatherWingsInOutFX;

	private PlayingFX m_FeatherWingsTrailFX;

	private Animator m_FeatherWingsAnimator;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = (aPhaseData as FeatherOutcomeData);
	}

	public override void ActivateEffects()
	{
		// Started by name, so the StopAllCoroutines call in ManagePhaseDone is what halts it.
		StartCoroutine("Fadeout");
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_Wings_Appear_SFX);
		// Given the wings' duration plus their fadeout as its first time value; the defaults give
		// 20 + 1 = 21.
		m_FeatherWingsFX = PlayComboFX(m_TypedData.m_FeatherOutcomeWingsFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_FeatheredWingsDuration + m_TypedData.m_FeatheredWindsFadeoutDuration, m_TypedData.m_FeatheredWingsDuration);
		m_FeatherWingsFX.transform.SetParent(m_Caster.GetSpineBone());
		m_FeatherWingsFX.transform.localPosition = Vector3.zero;
		m_FeatherWingsFX.transform.localRotation = default(Quaternion);
		// The Animator lives on the child effect referenced by FXReference; OnEnterDash and
		// Fadeout both set its triggers.
		m_FeatherWingsAnimator = m_FeatherWingsFX.GetComponent<FXReference>().ChildFx.GetComponent<Animator>();
		m_FeatherWingsTrailFX = PlayComboFX(m_TypedData.m_FeatherOutcomeTrailFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_FeatheredWingsDuration + m_TypedData.m_FeatheredWindsFadeoutDuration, m_TypedData.m_FeatheredWingsDuration);
		// Passing true keeps the trail's world position when parenting, whereas the spine-bone
		// effects are snapped to the bone's origin.
		m_FeatherWingsTrailFX.transform.SetParent(m_Caster.transform, true);
		m_FeatherWingsInOutFX = PlayComboFX(m_TypedData.m_FeatherOutcomeWingsInOutFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_WingsInOutDuration + m_TypedData.m_WingsInOutFadeoutDuration, m_TypedData.m_WingsInOutDuration);
		m_FeatherWingsInOutFX.transform.SetParent(m_Caster.GetSpineBone());
		m_FeatherWingsInOutFX.transform.localPosition = Vector3.zero;
		m_FeatherWingsInOutFX.transform.localRotation = default(Quaternion);
		// Must be detached with the same method in ManagePhaseDone, so later dashes stop setting
		// this animator's trigger.
		m_Caster.AttachToStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
		ComboFeatherSpeedEffect comboFeatherSpeedEffect = m_Caster.AddStatusEffect<ComboFeatherSpeedEffect>(m_PowerData.PowerColor, true);
		if (comboFeatherSpeedEffect != null)
		{
			StatusEffectData statusEffectData = new StatusEffectData();
			statusEffectData.m_Duration = m_TypedData.m_FeatheredWingsDuration;
			statusEffectData.m_StatusClass = typeof(ComboFeatherSpeedEffect);
			statusEffectData.m_PowerColor = m_PowerData.PowerColor;
			statusEffectData.m_PowerElement = m_PowerData.m_PowerElement;
			// The speed effect is handed the whole outcome data, which carries the dash cooldown
			// and the movement speed modifier.
			comboFeatherSpeedEffect.m_PData = m_TypedData;
			comboFeatherSpeedEffect.Init(statusEffectData);
		}
	}

	private void OnEnterDash()
	{
		m_FeatherWingsAnimator.SetTrigger(m_TypedData.m_Trigger_Dash);
	}

	private IEnumerator Fadeout()
	{
		yield return new WaitForSeconds(m_TypedData.m_FeatheredWingsDuration);
		m_FeatherWingsAnimator.SetTrigger(m_TypedData.m_Trigger_Out);
		m_FeatherWingsInOutFX = PlayComboFX(m_TypedData.m_FeatherOutcomeWingsInOutFX, m_Caster.transform.position, Vector3.zero, m_TypedData.m_WingsInOutDuration + m_TypedData.m_WingsInOutFadeoutDuration, m_TypedData.m_WingsInOutDuration);
		m_FeatherWingsInOutFX.transform.SetParent(m_Caster.GetSpineBone());
		m_FeatherWingsInOutFX.transform.localPosition = Vector3.zero;
		m_FeatherWingsInOutFX.transform.localRotation = default(Quaternion);
		m_FeatherWingsTrailFX.FadeAndAddToPool(1f);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopAllCoroutines();
		m_Caster.DetachFromStateMachine(MECH_STATE.DASH, StateMachineGame.TypeActionState.OnEnter, OnEnterDash);
	}
}
