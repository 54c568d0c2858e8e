/*
 * Performs a one-shot burst on activation: it plays the appear sound and fountain effect, hits
 * every enemy within the fountain radius once with a hit description prepared at initialisation,
 * then flashes the camera white.
 */
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class FeatherBehavior : ComboPowerBehavior
{
	private FeatherBehaviorData m_TypedData;

	private HitData m_HitData;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = (aPhaseData as FeatherBehaviorData);
		// Built once and reused for every enemy hit; the hit sound and impact effect travel with
		// the hit, and IsCrit is forced on.
		m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement);
		m_HitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
		m_HitData.PowerColor = aPowerData.PowerColor;
		m_HitData.HitSoundName = m_TypedData.m_FeatherAura_Hit_SFX;
		m_HitData.HitFX = m_TypedData.m_ImpactPuffFX;
		m_HitData.FxPoolName = "Power";
		m_HitData.IsCrit = true;
	}

	public override void ActivateEffects()
	{
		GameAudioManager.Instance.Play2DSound(m_TypedData.m_FeatherAura_Appear_SFX);
		// The effect is given the phase duration plus the fountain fadeout time, and the phase
		// duration as its last argument.
		PlayComboFX(m_TypedData.m_FeatherBehaviorFX, base.transform.position, Vector3.zero, m_Duration + m_TypedData.m_FountainFadeoutDuration, m_Duration);
		List<CharacterController> enemiesInRange = CombatEnemyUtil.FindEnemiesInRange(base.transform.position, m_TypedData.m_FountainRadius);
		for (int i = 0; i < enemiesInRange.Count; i++)
		{
			enemiesInRange[i].ReceiveHit(m_HitData);
		}
		CameraFlashController flash = CombatManager.Instance.GetCamera.GetComponent<CameraFlashController>();
		// Unity's bool conversion also treats a destroyed component as false; without a
		// CameraFlashController the flash is skipped.
		if ((bool)flash)
		{
			flash.WhiteFlash();
		}
	}

	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
	}
}
