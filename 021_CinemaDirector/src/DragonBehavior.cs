/*
 * Drives the dragon breath phase. Initialisation builds the damage-over-time hit, plays the breath
 * effect, arms its collision scaler and sampler, and starts the sound coroutine. An enemy entering
 * the breath gets a DamageOverTimeEffect lasting the rest of the phase and is recorded in
 * m_EnemyList; leaving the breath ends that effect. ManageBreathSfx starts the looping sound after
 * the scaler wait and, near the end, stops the animator, fades the sound and starts
 * DissolveDragon. ManagePhaseDone unhooks the sampler and stops the coroutine and sound.
 */
using System;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DragonBehavior : ComboPowerBehavior
{
	#region member variables
	private const string STOP_TRIGGER_ID = "Stop";
	private DragonBehaviorData m_TypedData;
	private CollisionSampler m_CollisionSampler;
	private CollisionScaler m_CollisionScaler;
	/// <summary>
	/// Enemies currently inside the breath. A repeated collision start cannot add a second entry,
	/// and OnCollisionEnd only acts on enemies listed here.
	/// </summary>
	private List<CharacterController> m_EnemyList;
	private HitData m_DoTHitData;
	private AudioObject m_SfxLoop;
	private Coroutine m_ManageBreathSfx;
	private AnimateProperty m_BreathFxAnimateProperty;
	private Animator m_BreathFxAnimator;
	#endregion

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as DragonBehaviorData;
		m_EnemyList = new List<CharacterController>();

		m_DoTHitData = CreateComboHitData(m_TypedData.m_DOTFlatDamage, m_TypedData.m_DOTDamagePercent, Color.yellow, m_PowerData.PowerColor);
		m_DoTHitData.HitSoundName = m_TypedData.m_BreathHitSfx;

		// The breath effect starts fading m_BreathFxFadeDuration before the phase ends. With the
		// default of 2 and a 6 second phase, fading begins at 4 seconds.
		PlayingFX l_BreathFx = PlayComboFX(m_TypedData.m_BreathFx, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - m_TypedData.m_BreathFxFadeDuration);
		m_BreathFxAnimator = l_BreathFx.GetComponentInChildren<Animator>();
		// ManageBreathSfx and ManagePhaseDone leave the stop trigger set and the property
		// animation paused. Both are reset here before the breath plays.
		m_BreathFxAnimator.ResetTrigger(STOP_TRIGGER_ID);
		m_BreathFxAnimateProperty = l_BreathFx.GetComponentInChildren<AnimateProperty>();
		m_BreathFxAnimateProperty.Resume();
		m_CollisionScaler = l_BreathFx.GetComponent<CollisionScaler>();
		m_CollisionScaler.m_CollisionContainer.gameObject.SetActive(true);
		m_CollisionSampler = l_BreathFx.GetComponentInChildren<CollisionSampler>();
		m_CollisionSampler.OnCollisionStart += OnCollisionStart;
		m_CollisionSampler.OnCollisionEnd += OnCollisionEnd;
		m_CollisionScaler.Init(m_TypedData.m_StartingScale, m_TypedData.m_MaxScale);
		// The second argument is the time left after the grow, wait and reset offset. With 6
		// seconds remaining and the defaults (1, 0.5, 1), it is 6 - 1 - 0.5 - 1 = 3.5.
		m_CollisionScaler.StartTween(m_TypedData.m_ScalerDuration, (m_RemainingTime - m_TypedData.m_ScalerDuration - m_TypedData.m_ScalerWaitDuration - m_TypedData.m_ScalerResetOffset), m_TypedData.m_ScalerWaitDuration);

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx);
		// The handle is kept so ManagePhaseDone can stop this coroutine.
		m_ManageBreathSfx = StartCoroutine("ManageBreathSfx");
	}

	private IEnumerator ManageBreathSfx()
	{
		float l_Time = 0f;
		// Waits m_ScalerWaitDuration, the same wait passed to the collision scaler, before
		// starting the looping breath sound.
		while (l_Time < m_TypedData.m_ScalerWaitDuration)
		{
			l_Time += UnityEngine.Time.deltaTime;
			yield return null;
		}

		m_SfxLoop = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_BreathSfx);

		l_Time = 0f;
		Boolean l_FadeOutTriggered = false;
		Boolean l_FxFadeDurationTriggered = false;

		do
		{
			// Each flag makes its block run only once. With the defaults, the stop trigger and a 1
			// second sound fade start when 1 second remains, and the dissolve starts at 0.5
			// seconds left.
			if (m_RemainingTime <= m_TypedData.m_BreathSfxFadeOut && !l_FadeOutTriggered)
			{
				l_FadeOutTriggered = true;
				m_BreathFxAnimator.SetTrigger(STOP_TRIGGER_ID);
				m_SfxLoop.Stop(m_TypedData.m_BreathSfxFadeOut);
			}

			if (m_RemainingTime <= m_TypedData.m_BreathFxDissolveDuration && !l_FxFadeDurationTriggered)
			{
				l_FxFadeDurationTriggered = true;
				m_BreathFxAnimateProperty.Pause();
				StartCoroutine("DissolveDragon");
			}

			yield return null;

		} while (m_RemainingTime > 0f);
	}

	private IEnumerator DissolveDragon()
	{
		String l_ColorID = "_TintColor";
		float l_Time = 0f;
		Color l_FadeInColor = m_BreathFxAnimateProperty.GetRenderer.material.GetColor(l_ColorID);
		Color l_DissolveColor = new Color(l_FadeInColor.r, l_FadeInColor.g, l_FadeInColor.b, 0f);

		// The lerp factor goes from 0 to 1 over m_BreathFxDissolveDuration. With 0.5 seconds, the
		// alpha is half the starting alpha after 0.25 seconds. Color.Lerp clamps a factor that
		// overshoots 1 on the last frame.
		while (l_Time < m_TypedData.m_BreathFxDissolveDuration)
		{
			l_Time += Time.deltaTime;
			m_BreathFxAnimateProperty.GetRenderer.material.SetColor(l_ColorID, Color.Lerp(l_FadeInColor, l_DissolveColor, l_Time/m_TypedData.m_BreathFxDissolveDuration));
			yield return null;
		}
	}

	private void OnCollisionStart(GameObject a_Enemy)
	{
		CharacterController l_Character = a_Enemy.GetComponent<CharacterController>();

		// A repeated collision start for a listed enemy is ignored. An enemy that already has a
		// DamageOverTimeEffect is still listed but keeps its existing effect.
		if (l_Character != null && !m_EnemyList.Contains(l_Character))
		{ 
			m_EnemyList.Add(l_Character);
			DamageOverTimeEffect l_Effect = l_Character.GetComponent<DamageOverTimeEffect>();

			if (l_Effect != null)
			{
				return;
			}

			l_Effect = l_Character.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor);

			// If AddStatusEffect returns null, the enemy stays listed but gets no configured
			// effect.
			if (l_Effect != null)
			{
				DamageOverTimeData l_Data = new DamageOverTimeData();
				l_Data.HitFrequency			= m_TypedData.m_DOTTick;
				l_Data.m_HitData			= m_DoTHitData;
				l_Data.m_KnightEffectFX		= m_TypedData.m_ImpactFx;
				l_Data.m_EffectFXPoolName	= "Power";
				l_Data.m_Caster				= m_Caster;
				// The effect lasts the rest of the phase. OnCollisionEnd ends it early when the enemy
				// leaves the breath.
				l_Data.m_Duration			= m_RemainingTime;
				l_Data.m_CustomParent		= l_Character.VisualReference.OverheadTransform;
				l_Data.m_StatusClass		= typeof(DamageOverTimeEffect);
				l_Data.m_PowerColor			= m_PowerData.PowerColor;
				l_Data.m_PowerElement 		= m_PowerData.m_PowerElement;
				l_Effect.Init(l_Data);
			}
		}
	}

	private void OnCollisionEnd(GameObject a_Enemy)
	{
		CharacterController l_Character = a_Enemy.GetComponent<CharacterController>();

		// Ends whatever DamageOverTimeEffect the enemy carries, including one it had before
		// entering the breath.
		if (l_Character != null && m_EnemyList.Contains(l_Character))
		{
			m_EnemyList.Remove(l_Character);
			DamageOverTimeEffect l_Effect = l_Character.GetComponent<DamageOverTimeEffect>();

			if (l_Effect != null)
			{
				l_Effect.EndEffect();
			}
		}
	}

	public override void ActivateEffects()
	{ }

	public override void ManagePhaseDone(Boolean aIsPhaseCanceled)
	{
		// The sampler is unhooked first, so no collision callback can touch m_EnemyList after it
		// is set to null below.
		if (m_CollisionSampler != null)
		{
			m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
			m_CollisionSampler.OnCollisionEnd -= OnCollisionEnd;
			m_CollisionSampler.enabled = false;
		}

		if (m_BreathFxAnimateProperty != null)
		{
			m_BreathFxAnimateProperty.Pause();
			m_BreathFxAnimateProperty = null;
		}

		// Only a cancel ends the effects early. On normal completion each effect runs out its own
		// duration, which was set to the phase time remaining when the enemy entered.
		if (aIsPhaseCanceled && m_EnemyList != null)
		{
			// Iterates backwards so that RemoveAt(i) does not shift the entries still to be
			// visited.
			for (int i = m_EnemyList.Count - 1; i > -1; i--)
			{
				if (m_EnemyList[i] != null)
				{
					DamageOverTimeEffect l_Effect = m_EnemyList[i].GetComponent<DamageOverTimeEffect>();

					if (l_Effect != null)
					{
						l_Effect.EndEffect();
					}
				}

				m_EnemyList.RemoveAt(i);
			}
			
			m_EnemyList.Clear();
			m_EnemyList = null;
		}

		if (m_ManageBreathSfx != null)
		{
			StopCoroutine(m_ManageBreathSfx);
			m_ManageBreathSfx = null;
		}

		if (m_SfxLoop != null)
		{
			m_SfxLoop.Stop();
			m_SfxLoop = null;
		}
	}
}
