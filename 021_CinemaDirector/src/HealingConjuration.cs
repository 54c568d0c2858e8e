/*
 * Conjuration phase that puts enemies to sleep through a TargetHelper. InitialisePhase moves this
 * object to the world point at the screen center, 100 units from the camera. It plays the sound
 * and two FX, then builds the helper with ApplySleepStatus, RemoveSleepStatus and
 * RefreshSleepTargets as its added, removed and refresh callbacks. Each CoroutineUpdate asks the
 * helper to update its targets. A canceled phase clears the helper's targets and drops it; a
 * normal end leaves it in place.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HealingConjuration : ComboPowerConjuration
{
	HealingConjurationData m_TypedData;

	

	TargetHelper m_SleepZone;
	StatusEffectData m_SleepStatus;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as HealingConjurationData;
		// positions
		transform.position = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);
		// play sfx
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_Conjuration_SFX);
		// play conjuration
		PlayComboFX(m_TypedData.m_ConjurationFX, transform.position, Vector3.zero, m_TypedData.m_ConjurationDuration + m_TypedData.m_ConjurationFadeoutDuration, m_TypedData.m_ConjurationDuration);

		PlayComboFX(m_TypedData.m_CaduceusFX, transform.position, Vector3.zero, m_TypedData.m_CaduceusDuration + m_TypedData.m_CaduceusFadeoutDuration, m_TypedData.m_CaduceusDuration);

		m_SleepZone = SetupSleepZone();
	}

	protected override void CoroutineUpdate()
	{
		if (m_SleepZone != null)
		{
			m_SleepZone.UpdateTargets();
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(transform, this);
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{ 
		// Targets are cleared only on cancel; after a normal end, the helper and the stuns it
		// applied stay as they are.
		if (aIsPhaseCanceled && m_SleepZone != null)
		{
			m_SleepZone.ClearTargets();
			m_SleepZone = null;
		}
	}

	private TargetHelper SetupSleepZone()
	{
		// The sleep data is built once and reused by every later SetupSleepZone call.
		if (m_SleepStatus == null)
		{
			m_SleepStatus = GenerateSleepStatus();
		}

		TargetHelper lHelper = new TargetHelper()
		{
			OnCharacterAdded = ApplySleepStatus,
			OnCharacterRemoved = RemoveSleepStatus,

			RefreshTargetRule = RefreshSleepTargets
		};

		return lHelper;
	}

	private StatusEffectData GenerateSleepStatus()
	{
		// Assigns the field as well as returning it, so the caller's assignment stores the same
		// object.
		m_SleepStatus = new StunnedEffectData()
		{
			m_Duration = m_TypedData.m_SleepDuration,
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement,
			m_Icon = EFX.SLEEP_ICON,
			m_PoolName = "Power"
		};
		return m_SleepStatus;
	}

	private void ApplySleepStatus(CharacterController aCharacter)
	{
		// Any existing StunnedEffect, from any source, makes this a no-op, so sleep never stacks.
		if (aCharacter.gameObject.GetComponent<StunnedEffect>() != null)
		{
			return;
		}

		StunnedEffect lTickEffect = aCharacter.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);
		if (lTickEffect != null)
		{
			lTickEffect.Init(m_SleepStatus);
		}
	}
	
	private void RemoveSleepStatus(CharacterController aCharacter)
	{
		// Ends the first StunnedEffect found on the character, whichever source applied it.
		StunnedEffect lThing = aCharacter.gameObject.GetComponent<StunnedEffect>();
		if (lThing != null)
		{
			lThing.EndEffect();
		}
	}

	private List<CharacterController> RefreshSleepTargets()
	{
		// Refresh returns all targetable enemies, with no distance check.
		return CombatEnemyUtil.GetTargetableEnemyList();
	}
}
