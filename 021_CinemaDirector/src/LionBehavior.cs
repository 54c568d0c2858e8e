/*
 * Runs a claw area attack around the caster for the phase. InitialisePhase starts a fading-in loop
 * sound and attaches a raised area effect to the caster. It builds two hit templates, one for the
 * claw hit and one for the bleed tick, then starts CheckAOE. CheckAOE hits each new enemy in range
 * once, waits briefly, then makes it bleed. When the range search returns nobody, FakeHit plays a
 * claw effect and sound at a random spot. ManagePhaseDone stops both coroutines, ends the sound
 * and drops the list of enemies already hit.
 */
using BelmeZa;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LionBehavior : ComboPowerBehavior 
{
	private const float Y_OFFSET = 0.33f;

	private const float WAIT_HIT = 0.33f;

	private LionBehaviorData m_TypedData;

	private Coroutine m_CheckAOE;

	private Coroutine m_FakeHit;

	private HitData m_InitialHitData;

	private HitData m_DOTHitData;

	private AudioObject m_MagicLoopSfx;

	private List<CharacterController> m_EnemyList;
	
	public override void InitialisePhase( ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		
		m_TypedData = aPhaseData as LionBehaviorData;

		m_EnemyList = new List<CharacterController>();

		m_MagicLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_MagicLoopSfx, 1f, m_TypedData.m_MagicLoopFadeIn);
		if ( m_MagicLoopSfx != null )
		{
			m_MagicLoopSfx.SetPlayingCompleteCallback(
				(aAudioObject) =>
				{
					m_MagicLoopSfx = null;
				}
			);
		}

		// The effect's second time value ends early: a duration of 10 with an offset of 2 gives 8.
		PlayingFX fxFluff = PlayComboFX(m_TypedData.m_AOEFx, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - m_TypedData.m_AOEDurationOffset);
		fxFluff.gameObject.transform.SetParent (m_Caster.transform, true);
		// After parenting, the effect is raised by Y_OFFSET (0.33) in local space so it sits just
		// above the caster's origin.
		fxFluff.transform.localPosition = new Vector3(fxFluff.transform.localPosition.x, fxFluff.transform.localPosition.y + Y_OFFSET, fxFluff.transform.localPosition.z);

		CreateHitData();

		m_FakeHit = null;
		m_CheckAOE = StartCoroutine("CheckAOE");
	}

	private void CreateHitData()
	{
		// Both templates are built once and the same objects are passed for every enemy and bleed.
		m_InitialHitData = new HitData(m_TypedData.m_FlatDamage, m_Caster, m_PowerData.m_PowerElement);
		m_InitialHitData.AttackPowerPercent = m_TypedData.m_AttackPowerPercent;
		m_InitialHitData.PowerColor = m_PowerData.PowerColor;
		m_InitialHitData.IsCrit = true;

		m_DOTHitData = new HitData(m_TypedData.m_DOTFlatAttack, m_Caster, m_PowerData.m_PowerElement);
		m_DOTHitData.AttackPowerPercent = m_TypedData.m_DOTAttackPercent;
		m_DOTHitData.PowerColor = m_PowerData.PowerColor;
		m_DOTHitData.IsCrit = true;
	}

	private IEnumerator CheckAOE()
	{
		do
		{
			List<CharacterController> enemyToAddDoT = new List<CharacterController>();

			CharacterController[] enemyArray = CombatEnemyUtil.GetEnemiesInRange(m_Caster.Position, m_TypedData.m_AOEDiameter, m_EnemyList).ToArray();
			
			for ( int i = 0; i < enemyArray.Length; ++i )
			{
				// This Contains check makes sure an enemy is hit at most once per phase, whatever
				// the range search returns.
				if ( !m_EnemyList.Contains(enemyArray[i]) && enemyArray[i] != null && enemyArray[i].IsTargetable() )
				{
					MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_ClawHitSfx, m_Caster.Position, 0f, 500f);

					enemyArray[i].ReceiveHit(m_InitialHitData);

					enemyToAddDoT.Add(enemyArray[i]);

					m_EnemyList.Add(enemyArray[i]);
				}
			}

			if ( enemyToAddDoT.Count > 0 )
			{
				// The bleed follows the claw hit by 0.33 seconds. The scan pauses during this
				// wait, and enemies that arrive meanwhile are found on the next pass.
				yield return new WaitForSeconds(WAIT_HIT);

				int length = enemyToAddDoT.Count;
				for ( int i = 0; i < length; ++i )
				{
					AddDOTEffect(enemyToAddDoT[i]);
				}
			}

			// The null check keeps at most one FakeHit running. FakeHit clears the field when
			// done, so with a frequency of 0.25 at most about four fake claws play per second.
			if ( enemyArray.Length <= 0 && m_FakeHit == null )
			{
				m_FakeHit = StartCoroutine("FakeHit");
			}
			
			// Because of the do-while, one pass runs even if no time remains. After that, each
			// pass waits for the end of the frame.
			yield return new WaitForEndOfFrame();
		}
		while ( m_RemainingTime > 0 );
	}

	private IEnumerator FakeHit()
	{
		yield return new WaitForSeconds(m_TypedData.m_FakeHitFrequency);

		Vector3 pos = CombatEnemyUtil.GetRandomPositionAroundPosition(m_Caster.Position, m_TypedData.m_AOEDiameter);
        // The random point's height is replaced with a fixed one, so every fake claw appears at
        // the same height.
        pos.y = m_TypedData.m_DefaultClawFxY;
		PlayComboFX(m_TypedData.m_ClawFx, pos, Vector3.zero, m_TypedData.m_ClawFxDuration);

		MonoSingleton<GameAudioManager>.Instance.Play3DSound(m_TypedData.m_ClawHitSfx, m_Caster.Position, 0f, 500f);
		m_FakeHit = null;	
	}
	 
	private void AddDOTEffect( CharacterController a_Enemy )
	{
		// An enemy already carrying any DamageOverTimeEffect only gets Reset on it. This power's
		// bleed settings are not applied to it.
		DamageOverTimeEffect effect = a_Enemy.GetComponent<DamageOverTimeEffect>();
		
		if ( effect != null )
		{
			effect.Reset();
			return;
		}
		
		effect = a_Enemy.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor);
		
		if ( effect != null )
		{
			DamageOverTimeData dotData = new DamageOverTimeData();
			
			dotData.HitFrequency = m_TypedData.m_BleedingFrequency;
            dotData.m_HitData = m_DOTHitData;
			dotData.m_KnightEffectFX = m_TypedData.m_BleedingFx;
			dotData.m_EffectFXPoolName = "Power";
			dotData.m_Caster = m_Caster;
			// The bleed is capped to the phase time left: 5 seconds of bleed with 3 seconds
			// remaining gives 3.
			dotData.m_Duration = Mathf.Min(m_TypedData.m_DOTDuration, m_RemainingTime);
			dotData.m_CustomParent = a_Enemy.VisualReference.OverheadTransform;
			dotData.m_StatusClass = typeof(DamageOverTimeEffect);
			dotData.m_PowerColor = m_PowerData.PowerColor;
			dotData.m_PowerElement = m_PowerData.m_PowerElement;
			
			effect.Init(dotData);
		}
	}
	
	public override void ActivateEffects()
	{
	}

	/// <summary>
	/// The coroutines are stopped before the list is set to null; otherwise CheckAOE's Contains
	/// would run on a null list.
	/// </summary>
	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		if ( m_CheckAOE != null )
		{
			StopCoroutine(m_CheckAOE);
			m_CheckAOE = null;
		}

		if ( m_FakeHit != null )
		{
			StopCoroutine(m_FakeHit);
			m_FakeHit = null;
		}

		if ( aIsPhaseCanceled )
		{
			if ( m_MagicLoopSfx != null )
			{
				m_MagicLoopSfx.Stop();
			}
		}
		else if ( m_MagicLoopSfx != null )
		{
			// On normal completion the sound fades over m_MagicLoopFadeOut instead of stopping at
			// once.
			m_MagicLoopSfx.Stop(m_TypedData.m_MagicLoopFadeOut);
		}

		if ( m_EnemyList != null )
		{
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
	}
}
