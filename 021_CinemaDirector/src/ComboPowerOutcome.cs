/*
 * Runs the timed outcome phase of a combo power. Initialisation reads the duration from
 * OutcomePhaseData and starts a coroutine that counts m_RemainingTime down every frame and calls
 * CoroutineUpdate. It raises OnOutcomePhaseNearlyDone when one second is left and
 * OnOutcomePhaseDone at zero, then plays a steam effect on the caster's spine.
 */
using System;
using System.Collections;
using BelmeZa;

public abstract class ComboPowerOutcome : ComboPowerPhase
{
	public Action OnOutcomePhaseDone;
	public Action OnOutcomePhaseNearlyDone;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_Duration = (aPhaseData as OutcomePhaseData).m_Duration;
		m_RemainingTime = m_Duration;
		StartCoroutine(OutcomeTiming());
	}

	private IEnumerator OutcomeTiming()
	{
		yield return new UnityEngine.WaitForEndOfFrame();
		// With a 5 second duration, the near-done event fires after about 4 seconds. A duration of
		// 1 or less skips this loop and raises the event at once.
		while (m_RemainingTime > 1)
		{
			m_RemainingTime -= UnityEngine.Time.deltaTime;
			CoroutineUpdate();
			yield return null;
		}
		if (OnOutcomePhaseNearlyDone != null)
		{
			OnOutcomePhaseNearlyDone();
		}

		while (m_RemainingTime > 0)
		{
			m_RemainingTime -= UnityEngine.Time.deltaTime;
			CoroutineUpdate();
			yield return null;
		}

		// The last frame's deltaTime can take the value below zero. Clamping makes RemainingTime
		// read exactly 0 when OnOutcomePhaseDone fires.
		m_RemainingTime = 0f;

		if (OnOutcomePhaseDone != null)
		{
			OnOutcomePhaseDone();
		}

		PlaySteamFX();
	}

	private void PlaySteamFX()
	{
		PlayingFX l_steam_end_power_fx = MonoSingleton<FXManager>.Instance.PlayFX(EFX.COMBO_ACTIVATE_STEAM, m_Caster.transform.position, UnityEngine.Vector3.zero, 5, "CombatGeneric", -1f, false, false);
		l_steam_end_power_fx.transform.parent = m_Caster.MechVisualReference.SpineBone;
		l_steam_end_power_fx.transform.localPosition = UnityEngine.Vector3.zero;
	}

	public abstract void ActivateEffects();
}
