/*
 * Boosts the caster's critical chance for the rest of the phase, with an aura, a looping sound,
 * and a sound and effect on each enemy hit. InitialisePhase subscribes to the caster's OnHitEnemy.
 * ActivateEffects starts the sound, the effects and a CriticalModifierEffect status on the caster.
 * ManagePhaseDone unsubscribes. On cancel it ends the status and stops the sound at once; on a
 * normal end it only fades the sound out and leaves the status to run out its own duration.
 */
using UnityEngine;
using BelmeZa;

public class LuckOutcome : ComboPowerOutcome
{
	public LuckOutcome()
	{
	}

	LuckOutcomeData m_TypedData;
	CriticalModifierEffect m_CritModEffect;
	#region ComboPowerOutcome implementation
	/// <summary>
	/// Set to null by the completion callback, so ManagePhaseDone does not stop a sound that has
	/// already finished.
	/// </summary>
	private AudioObject m_LoopSfx;
	
	public override void InitialisePhase (ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as LuckOutcomeData;
		// Paired with the unsubscription in ManagePhaseDone; without it, the handler would keep
		// firing after the phase.
		m_Caster.OnHitEnemy += OnHitEnemy;
	}

	public override void ActivateEffects ()
	{
		m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx, 1.0f, 0);
		if (m_LoopSfx != null)
		{
			m_LoopSfx.SetPlayingCompleteCallback(
				delegate(IAudioObject aAudioObject)
				{
					m_LoopSfx = null;
				});
		}

		AddAuraFx();
		AddCastingFx();
		AddCriticalModifierEffect();
	}

	void OnHitEnemy (GameObject a_EnemyGO, HitData aDamage)
	{
		// Assumes every reported enemy object carries a CharacterController, because it is used
		// without a null check.
		CharacterController	enemy	= a_EnemyGO.GetComponent<CharacterController>();
		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_HitSfx, enemy.VisualTransform.position);
		PlayComboFX(m_TypedData.m_HitFx, enemy.VisualTransform.position, Vector3.zero, m_TypedData.m_HitFxDuration);
	}

	void AddCriticalModifierEffect()
	{
		m_CritModEffect = m_Caster.AddStatusEffect<CriticalModifierEffect>(m_PowerData.PowerColor, true);
		if (m_CritModEffect != null)
		{
			CriticalModifierEffectData data = new CriticalModifierEffectData();
			// The configured bonus, default 1.0, is scaled by PowerUtil.GetEffect according to the
			// power colour before it is applied.
			data.CriticalChanceBonus = PowerUtil.GetEffect(m_TypedData.m_CriticalChanceBonus, m_PowerData.PowerColor);
			// Set to the remaining phase time, so on a normal end the status expires about when
			// the phase does.
			data.m_Duration = m_RemainingTime;
			data.m_StatusClass = typeof (CriticalModifierEffect);
			data.m_Caster = m_Caster;
			data.m_PowerColor = m_PowerData.PowerColor;
			data.m_PowerElement = m_PowerData.m_PowerElement;
			m_CritModEffect.Init(data);
		}
	}
	
	private void AddCastingFx()
	{
		PlayingFX fx = PlayComboFX(m_TypedData.m_CastingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		fx.transform.SetParent(m_Caster.VisualTransform, true);
		GameObject child = fx.gameObject.GetComponent<FXReference>().ChildFx;
		FXStartColor startCol = child.GetComponent<FXStartColor>();
		startCol.SetColor(m_TypedData.m_CastingFxColorArray);
	}

	private void AddAuraFx()
	{
		PlayingFX fx = PlayComboFX(m_TypedData.m_AuraFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		fx.transform.SetParent(m_Caster.VisualTransform, true);
	}

	public override void ManagePhaseDone (bool aIsPhaseCanceled)
	{
		m_Caster.OnHitEnemy -= OnHitEnemy;

		// Cancelling removes the crit bonus early and cuts the sound off. A normal end keeps the
		// bonus and only fades the sound.
		if (aIsPhaseCanceled)
		{
			if (m_CritModEffect != null)
			{
				m_CritModEffect.EndEffect();
				m_CritModEffect = null;
			}
			if (m_LoopSfx != null)
			{
				m_LoopSfx.Stop();
			}
		}
		else if (m_LoopSfx != null)
		{
			// Fades over m_LoopSfxFadeOut seconds, default 0.5.
			m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
		}
	}
	#endregion
}
