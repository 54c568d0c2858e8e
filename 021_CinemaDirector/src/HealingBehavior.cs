/*
 * Behavior phase that blasts nearby enemies and heals the caster. InitialisePhase builds a crit
 * HitData and a heal data object from HealingBehaviorData. ActivateEffects plays the sound and the
 * blast and cross FX, then hits every enemy within the blast radius. It flashes the camera white
 * when a flash controller is present, then adds the heal effect to the caster. ManagePhaseDone
 * does nothing, so the spawned FX end through their own durations.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class HealingBehavior : ComboPowerBehavior
{
	HealingBehaviorData m_TypedData;

    HitData m_HitData;
    HealEffectData m_HealData;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as HealingBehaviorData;

        m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
		{
			AttackPowerPercent = m_TypedData.m_AttackPowerPercent,
			PowerColor = aPowerData.PowerColor,
			HitFX = m_TypedData.m_HitFX,
			FxPoolName = "Power",
			IsCrit = true
		};

        // Duration and tick are both 1, with m_HealthRecovered passed to the constructor and a
        // 2-second fade.
        m_HealData = new HealEffectData(m_TypedData.m_HealthRecovered)
        {
            m_Caster = m_Caster,
            m_StatusClass = typeof(HealEffect),
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_Duration = 1,
            m_Tick = 1,

            m_StatusEffectFX = m_TypedData.m_HealingFX,
            m_FadeTime = 2f
        };
	}

	public override void ActivateEffects()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_Behavior_SFX);

		// Each FX's total time is blast duration plus fadeout; 2 and 0.5 give 2.5, with the blast
		// duration as the final argument.
		PlayComboFX(m_TypedData.m_Blast_FX, transform.position, Vector3.zero, m_TypedData.m_BlastDuration + m_TypedData.m_BlastFadeoutDuration, m_TypedData.m_BlastDuration);
		PlayComboFX(m_TypedData.m_HealingCrossFX, transform.position, Vector3.zero, m_TypedData.m_BlastDuration + m_TypedData.m_BlastFadeoutDuration, m_TypedData.m_BlastDuration);

		// One shared HitData is applied to each enemy found in range.
		List<CharacterController> lTargets = CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_BlastRadius);
		for (int i = 0; i < lTargets.Count; i++)
		{
			lTargets[i].ReceiveHit(m_HitData);
		}
		// flash screen.
		CameraFlashController lController = MonoSingleton<CombatManager>.Instance.GetCamera.GetComponent<CameraFlashController>();
		if (lController)
		{
			lController.WhiteFlash();
		}

		// The heal goes to the caster only, and is initialised only when AddStatusEffect returns a
		// component.
		HealEffect lHealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
		if (lHealEffect != null)
		{
			lHealEffect.Init(m_HealData);
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}
}
