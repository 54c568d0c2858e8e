/*
 * Runs the earth conjuration phase. Initialisation moves this object to a point computed from the
 * combat camera, plays the earthquake sound, and places the quake effect there. It also parents a
 * coloured charging effect to the caster and starts a camera shake. Each CoroutineUpdate call
 * stuns living enemies not yet in m_StunnedEnemies and records them. Completion reports this
 * object's transform, and a cancel stops the quake effect, the shake and the recorded enemies'
 * stuns.
 */
using System;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;

public class EarthConjuration : ComboPowerConjuration
{
	private EarthConjurationData m_TypedData;
	private PlayingFX m_EarthConjurationFX;
	private PlayingFX m_EarthAuraFX;
	private List<CharacterController> m_StunnedEnemies = new List<CharacterController>();
	private CombatCamera m_Cam;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		// The combat camera is read before base initialisation and may be null; both of its uses
		// check for null.
		m_Cam = MonoSingleton<CombatManager>.Instance.GetCombatCamera;
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as EarthConjurationData;
		transform.position = CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100f);

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_Earthquake_SFX);

		// Both effects last the phase duration plus m_EarthquakeFadeoutDuration and begin fading
		// at m_Duration. With the default 1 second fade, a 3 second phase fades from 3 to 4
		// seconds.
		m_EarthConjurationFX = PlayComboFX(m_TypedData.m_EarthConjurationFX, transform.position, Vector3.zero, m_Duration + m_TypedData.m_EarthquakeFadeoutDuration, m_Duration);
		m_EarthAuraFX = PlayComboFX(m_TypedData.m_MechCastingChargingFX, m_Caster.transform.position, Vector3.zero, m_Duration + m_TypedData.m_EarthquakeFadeoutDuration, m_Duration);
		m_EarthAuraFX.transform.SetParent(m_Caster.transform);
		m_EarthAuraFX.transform.localPosition = new Vector3(0f, 0.1f, 0f);
		m_EarthAuraFX.SetFxColor(m_TypedData.m_CastingFXColor);
		
		if (m_Cam != null)
		{
			m_Cam.AddCameraShake(m_TypedData.m_EarthquakeCameraShake);
		}
	}

	protected override void CoroutineUpdate()
	{
		List<CharacterController> l_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(m_StunnedEnemies);
		for (int i = 0; i < l_Enemies.Count; i++)
		{
			if (l_Enemies[i] != null && !l_Enemies[i].IsDead())
			{
				m_StunnedEnemies.Add(l_Enemies[i]);
				AddStunnedEffect(l_Enemies[i]);
			}
		}
	}

	private void AddStunnedEffect(CharacterController a_Enemy)
	{
		StunnedEffect l_Effect = a_Enemy.GetComponent<StunnedEffect>();

		// An enemy that is already stunned is still recorded but keeps its existing stun, so a
		// later cancel ends that stun too.
		if (l_Effect != null)
		{
			return;
		}

		l_Effect = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);

		if (l_Effect != null)
		{
			StunnedEffectData l_Data = new StunnedEffectData();
			l_Data.m_Duration		= m_TypedData.m_StunDuration;
			l_Data.m_Icon 			= EFX.STUNNED_FX;
			l_Data.m_StatusClass	= typeof(StunnedEffect);
			l_Data.m_PowerColor		= m_PowerData.PowerColor;
			l_Data.m_PowerElement 	= m_PowerData.m_PowerElement;
			l_Effect.Init(l_Data);
		}
	}
	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(transform, this);
	}

	public override void ManagePhaseDone(Boolean aIsPhaseCanceled)
	{

		if (m_EarthConjurationFX != null)
		{
			if (aIsPhaseCanceled)
			{
				m_EarthConjurationFX.Stop();
			}
			else
			{
				m_EarthConjurationFX.FadeAndAddToPool(m_TypedData.m_EarthquakeFadeoutDuration);
			}

			m_EarthConjurationFX = null;
		}

		// On normal completion the shake and the stuns run out on their own timers, and the list
		// is kept.
		if (aIsPhaseCanceled)
		{
			if (m_Cam != null)
			{
				m_Cam.StopCamShake();
			}

			for (int i = 0; i < m_StunnedEnemies.Count; i++)
			{
				if (m_StunnedEnemies[i] != null)
				{
					StunnedEffect l_Effect = m_StunnedEnemies[i].GetComponent<StunnedEffect>();

					if (l_Effect != null)
					{
						l_Effect.EndEffect();
					}
				}
			}

			m_StunnedEnemies.Clear();
		}
	}
}
