using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// A fixed-length phase in which the caster cannot be hurt and is immune to status effects and
/// crowd control.
/// </summary>
public abstract class ComboPowerConjuration : ComboPowerPhase {

	#region ComboPowerConjuration members
	/// <summary>
	/// The conjuration done event.
	/// According to the last phase's percentage, this transform may refer to the caster or
	/// to the power Fx. Make sure to always check what hes been called on.
	/// </summary>
	[HideInInspector]
	public Action<Transform, ComboPowerConjuration> ConjurationDone;

	protected const float DEFAULT_FX_FADE_OUT = .75f;

	#endregion

	#region ComboPowerConjuration methods
	
	protected abstract void CallConjurationDoneEvent();
	
	public override void InitialisePhase (ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_Duration = PowerUtil.CONJURATION_DURATION;
		m_RemainingTime = m_Duration;
		// Change the mech shield color for the duration
		m_Caster.MechVisualController.ChangeShieldColor((aPhaseData as ConjurationPhaseData).m_ShieldColor, PowerUtil.CONJURATION_DURATION);
		// Set the caster immune to every status effect and crowd control during the conjuration
		m_Caster.IsInvincible = true;
		m_Caster.IsImmuneToStatusEffect = true;
		m_Caster.IsImmuneToCrowdControl = true;
		
		StartCoroutine("ConjurationTiming");
	}

	private IEnumerator ConjurationTiming()
	{
		// Waiting for the transitions to happen
		yield return new WaitForEndOfFrame();
		
		// The done event fires PHASE_ACTIVATION_DELAY before the phase ends, so the next phase can
		// get ready; with a duration of 2 and a delay of 0.5 it fires at 1.5.
		float timeNeeded = PowerUtil.CONJURATION_DURATION - PowerUtil.PHASE_ACTIVATION_DELAY;
		float time = 0.0f;
		while (time < timeNeeded)
		{
			time += Time.deltaTime;
			// The remaining time counts down across both loops, but the end-of-frame wait is not
			// counted.
			m_RemainingTime -= Time.deltaTime;
			CoroutineUpdate();
			yield return null;
		}
		
		CallConjurationDoneEvent();

		timeNeeded = PowerUtil.PHASE_ACTIVATION_DELAY;
		time = 0.0f;
		while (time < timeNeeded)
		{
			time += Time.deltaTime;
			m_RemainingTime -= Time.deltaTime;
			CoroutineUpdate();
			yield return null;
		}
		
		// Ends the phase normally, as opposed to a cancel.
		TerminatePhase(false);
	}

	public override void TerminatePhase (bool aIsPowerCanceled)
	{
		// Stopping by name only works because the coroutine was started by the same string name.
		StopCoroutine("ConjurationTiming");
		// Revert the mech shield color
		m_Caster.MechVisualController.RevertShieldColor();
		// Set the caster back to vulnerable, can receive status effect and cc again
		m_Caster.IsInvincible = false;
		m_Caster.IsImmuneToStatusEffect = false;
		m_Caster.IsImmuneToCrowdControl = false;
		
		// The caster's state, physics and input are restored before the base termination runs.
		m_Caster.EnablePhysics ();
		m_Caster.IsListeningInput = true;
		
		base.TerminatePhase (aIsPowerCanceled);
	}

	public virtual void OnGroundPunch ()
	{
		// This is here to ensure that any Conjuration FX can be ended when the player has cast a ground punch
		MonoSingleton<ComboPowerManager>.Instance.IsCasting = false;
	}

	#endregion
}
