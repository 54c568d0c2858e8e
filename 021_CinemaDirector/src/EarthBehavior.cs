/*
 * Runs the earth behavior phase. Initialisation builds one critical hit from the typed data and
 * power data. ActivateEffects plays the stone spike sound and effect at this object's position and
 * hits each enemy within m_StoneSpikeRadius once. At phase end the spike effect stops at once if
 * the phase was canceled, and fades over m_StoneSpikeFadeoutDuration otherwise.
 */
using System;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class EarthBehavior : ComboPowerBehavior
{
	private EarthBehaviorData m_TypedData;
	private HitData m_HitData;
	private PlayingFX m_EarthBehaviorFX;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as EarthBehaviorData;

		m_HitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement);
		m_HitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
		m_HitData.PowerColor = aPowerData.PowerColor;
		m_HitData.HitSoundName = m_TypedData.m_StoneSpikeHit_SFX;
		m_HitData.HitFX = m_TypedData.m_HitFX;
		m_HitData.HitFXColors = m_TypedData.m_HitFXColor;
		m_HitData.FxPoolName = "Power";
		m_HitData.IsCrit = true;
	}

	public override void ActivateEffects()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_StoneSpikeAppear_SFX);
		// The effect lasts the phase duration plus the fade time and starts fading at m_Duration.
		// A 3 second phase gives a 4 second effect with the default 1 second fade.
		m_EarthBehaviorFX = PlayComboFX(m_TypedData.m_EarthBehaviorFX, transform.position, Vector3.zero, m_Duration + m_TypedData.m_StoneSpikeFadeoutDuration, m_Duration);

		List<CharacterController> l_Enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_TypedData.m_StoneSpikeRadius);

		for (int i = 0; i < l_Enemies.Count; i++)
		{
			l_Enemies[i].ReceiveHit(m_HitData);
		}
	}

	public override void ManagePhaseDone(Boolean aIsPhaseCanceled)
	{
		if (m_EarthBehaviorFX != null)
		{
			if (aIsPhaseCanceled)
			{
				m_EarthBehaviorFX.Stop();
			}
			else
			{
				m_EarthBehaviorFX.FadeAndAddToPool(m_TypedData.m_StoneSpikeFadeoutDuration);
			}
			m_EarthBehaviorFX = null;
		}
	}
}
