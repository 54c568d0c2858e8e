/*
 * Runs the conjuration phase of the wind combo. It finds the arena center and plays the tornado FX
 * and sounds there. A coroutine then lifts every targetable enemy not immune to crowd control,
 * optionally holds them in the air, and slams them down. Each lifted enemy is stunned when its
 * knocked-in-air state reports done. ManagePhaseDone stops the sequence and either cancels the
 * lift fully or drops anyone still held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;
using BelmeZa.CommonInterface;

public class WindConjuration : ComboPowerConjuration {

	public const string				APP_SFX = "Conjur_Tornado_Appear_SFX";
	public const string				LOOP_SFX = "Conjur_TornadoLoop_SFX";
	public const string				FALL_SFX = "Conjur_Tornado_Fall_SFX";
	
	private	const string			CC_TORNADO_INFO = "TORNADOED";

	private	const float				ANIM_CYCLONE_TIMING = 0.75f;
	private	const float				KNOCKUP_TIMING = 1.0f;

	private WindConjurationData		m_TypedData;
	private List<CharacterController>	m_EnemiesCCed;
	private StatusEffectData			m_StunEffectData;
	private bool					m_EnemiesHeld;

	private	AudioObject				m_LoopSFX;

	private Transform				m_ArenaCenter;

    public override void
        InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as WindConjurationData;
		// Falls back to the caster's transform when no combat zone is active.
		m_ArenaCenter = GetCenterBattlefield();
		
		// Built before any enemy can land, since OnEnemyLand hands this data to each stun.
		SetStunEffect();

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(APP_SFX, 1f, 0);
		m_LoopSFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(LOOP_SFX, 1, 0);
		if (m_LoopSFX != null)
		{
			m_LoopSFX.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
			{
				m_LoopSFX = null;
			});
		}

		m_EnemiesCCed = new List<CharacterController>();
		m_EnemiesHeld = false;

		PlayComboFX(m_TypedData.m_TornadoFX, m_ArenaCenter.position, Vector3.zero,
					m_RemainingTime, m_RemainingTime - ANIM_CYCLONE_TIMING);
		
		StartCoroutine("TossAndHoldEnemies");
	}

	private Transform
		GetCenterBattlefield()
	{
		CombatZone combatZone = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone();
		return combatZone ? combatZone.m_Center : m_Caster.transform;
	}

	private IEnumerator
		TossAndHoldEnemies()
	{
		// The list is a snapshot taken once; enemies that appear later are not affected.
		List<CharacterController> allEnemies = CombatEnemyUtil.GetTargetableEnemyList();

		for (int i = 0; i < allEnemies.Count; ++i)
		{
			if (allEnemies[i].IsImmuneToCrowdControl == false)
			{
				m_EnemiesCCed.Add(allEnemies[i]);
			}
		}
		allEnemies.Clear();
		allEnemies = null;

		// Timeline example: delay 0.5, stop timing 0.8 and trapped 1.5 lift enemies 0.5 s after
		// the phase starts, freeze them at 1.3 s and drop them at 2.8 s.
		yield return new WaitForSeconds(m_TypedData.m_TossEnemiesUpDelay);

		AffectAllEnemies(0);

		// With a zero trapped duration enemies are only tossed, and m_EnemiesHeld never becomes
		// true.
		if (m_TypedData.m_TrappedInAirDuration > 0)
		{
			yield return new WaitForSeconds(m_TypedData.m_StopEnemiesInAirTiming);

			AffectAllEnemies(1);
			m_EnemiesHeld = true;

			yield return new WaitForSeconds(m_TypedData.m_TrappedInAirDuration);

			AffectAllEnemies(2);
			m_EnemiesHeld = false;
		}
	}

	/// <summary>
	/// aPhase selects the step. 0 lifts and applies the tornado crowd control, 1 freezes the
	/// rigidbody, 2 unfreezes and pushes down with the lift strength, and 3 clears motion and
	/// releases the crowd control.
	/// </summary>
	private void
		AffectAllEnemies(int aPhase)
	{
		for (int i = 0; i < m_EnemiesCCed.Count; ++i)
		{

			CharacterController enemy = m_EnemiesCCed[i];
			Rigidbody enemyRB = enemy.GetComponent<Rigidbody>();

			switch (aPhase)
			{
				case 0:
				{
					//Up
					enemy.KnockBack(Vector3.up, m_TypedData.m_KnockUpStrength);
					enemy.GetCrowdControlled(new CrowdControlledInfo(CC_TORNADO_INFO,
															typeof(KnockedInAirBehavior),
															ECrowdControlPriority.KNOCKED_IN_AIR,
															m_PowerData.PowerColor));
					// Subscribed per enemy so the stun is applied when that enemy's crowd control
					// ends.
					enemy.CrowdControlledBehaviorDone += OnEnemyLand;
					break;
				}

				case 1:
				{
					//Hold
					enemyRB.isKinematic = true;
					break;
				}
			
				case 2:
				{
					//Down
					enemyRB.isKinematic = false;
					enemy.KnockBack(Vector3.down, m_TypedData.m_KnockUpStrength);
					break;
				}

				case 3:
				{
					//Cancel
					enemyRB.isKinematic = false;
					enemyRB.angularVelocity = Vector3.zero;
					enemyRB.velocity = Vector3.zero;
					// Removed before the release so that OnEnemyLand does not stun a cancelled
					// enemy.
					enemy.CrowdControlledBehaviorDone -= OnEnemyLand;
					enemy.ReleaseCrowdControl(CC_TORNADO_INFO);
					break;
				}
			}
		}
	}

	private void
		OnEnemyLand(CharacterController anEnemy, string aCCID)
	{
		// Other crowd controls that end on the same enemy are ignored and keep the subscription.
		if (aCCID == CC_TORNADO_INFO)
		{
			anEnemy.CrowdControlledBehaviorDone -= OnEnemyLand;

			MonoSingleton<GameAudioManager>.Instance.Play3DSound(FALL_SFX, anEnemy.Position, 0f, 500);

			StunnedEffect stun = anEnemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor, false);
			if (stun != null)
			{
				stun.Init(m_StunEffectData);
			}
		}
	}

	private void
		SetStunEffect()
	{
		m_StunEffectData = new StatusEffectData()
		{
			m_Caster = m_Caster,
			m_Duration = m_TypedData.m_StunDuration,
			m_StatusClass = typeof(StunnedEffect),
			m_PowerColor = m_PowerData.PowerColor,
			m_PowerElement = m_PowerData.m_PowerElement
		};
	}

	protected override void
		CallConjurationDoneEvent()
	{
		ConjurationDone(m_ArenaCenter, this);
	}

	public override void
		ManagePhaseDone(bool aIsPhaseCanceled)
	{
		StopCoroutine("TossAndHoldEnemies");

		if (m_LoopSFX != null)
		{
			m_LoopSFX.FadeOut(aIsPhaseCanceled ? 0 : 1f);
		}

		// A normal end releases enemies still held in the air; only a cancel forces the full undo.
		if (m_EnemiesCCed != null)
		{
			if (aIsPhaseCanceled == true)
			{
				AffectAllEnemies(3);
			}
			else if (m_EnemiesHeld)
			{
				AffectAllEnemies(2);
			}
			m_EnemiesHeld = false;
			// The list is dropped, so a second call finds null and leaves the enemies alone.
			m_EnemiesCCed.Clear();
			m_EnemiesCCed = null;
		}
	}
}
