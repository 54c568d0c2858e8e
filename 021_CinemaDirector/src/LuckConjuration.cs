/*
 * Stuns every living enemy during a conjuration phase and plays a timed chain of clover and
 * explosion effects on the caster. InitialisePhase plays the appear sound and the casting and
 * clover effects. It then starts WaitCloverFx, which adds the blending effect after a delay. On
 * each CoroutineUpdate, enemies not yet recorded in m_EnemyList are stunned and recorded, so
 * enemies that appear later are caught too. Once the remaining time drops to the explosion
 * duration, the explosion plays once. ManagePhaseDone stops the coroutine and drops the list.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class LuckConjuration : ComboPowerConjuration
{
	private LuckConjurationData m_TypedData;
	/// <summary>
	/// Enemies already processed. The list is passed as the exclusion to GetEnemyAliveListExcept,
	/// so each enemy is stunned at most once per phase.
	/// </summary>
	private List<CharacterController> m_EnemyList;
	private Coroutine m_WaitCloverFx;
	/// <summary>
	/// Guards the explosion. Once remaining time falls below the threshold it stays below, so
	/// without this flag the explosion would replay every update.
	/// </summary>
	private bool m_IsExplosionFxStarted;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as LuckConjurationData;
		m_EnemyList = new List<CharacterController>();
		m_IsExplosionFxStarted = false;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1.0f, 0);
		AddCastingFx();
		AddCloverFx();
	}

	protected override void CoroutineUpdate()
	{
		List<CharacterController> enemyList = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList);
		for(int i = 0, count = enemyList.Count; i < count; i++)
		{
			// The null and dead checks skip any such entries, so they are neither recorded nor
			// stunned.
			if(enemyList[i] != null && !enemyList[i].IsDead())
			{
				m_EnemyList.Add(enemyList[i]);
				AddStunnedEffect(enemyList[i]);
			}
		}
		
		// Example: with m_ExplosionFxDuration at 0.6, the explosion starts on the first update
		// where 0.6 s or less of the phase remains.
		if(m_RemainingTime <= m_TypedData.m_ExplosionFxDuration && !m_IsExplosionFxStarted)
		{
			m_IsExplosionFxStarted = true;
			AddExplosion();
		}
	}

	private void AddStunnedEffect(CharacterController a_Enemy)
	{
		// An enemy that already has a StunnedEffect component is skipped, whoever applied it, so
		// its current stun is not replaced or extended.
		StunnedEffect stunned = a_Enemy.GetComponent<StunnedEffect>();
		if(stunned != null)
		{
			return;
		}

		stunned = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor, false);
		// AddStatusEffect can return null, and then the enemy gets no initialised stun.
		if (stunned != null)
		{
			StatusEffectData data = new StatusEffectData();
			data.m_Duration = m_TypedData.m_ParalyzeDuration;
			data.m_StatusClass = typeof (StunnedEffect);
			data.m_PowerColor = m_PowerData.PowerColor;
			data.m_PowerElement = m_PowerData.m_PowerElement;
			stunned.Init(data);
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

	private void AddCloverFx()
	{
		PlayingFX fx = PlayComboFX(m_TypedData.m_CloverFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		fx.transform.SetParent(m_Caster.VisualTransform, true);

		if(m_WaitCloverFx != null)
		{
			StopCoroutine(m_WaitCloverFx);
			m_WaitCloverFx = null;
		}
		// Started by name, so the string must match the coroutine method's name.
		m_WaitCloverFx = StartCoroutine("WaitCloverFx");
	}

	private IEnumerator WaitCloverFx()
	{
		float time = 0f;
		while(time < m_TypedData.m_CloverBlendingFxWaitDuration)
		{
			time += Time.deltaTime;
			yield return null;
		}

		AddCloverBlendingFx();
	}

	private void AddCloverBlendingFx()
	{
		// The duration uses m_RemainingTime at the moment the blending starts, after the wait.
		// Example: 5 s remaining with an offset of 0.5 gives 4.5 s.
		PlayingFX fx = PlayComboFX(m_TypedData.m_CloverBlendingFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime - m_TypedData.m_CloverBlendingFxDurationOffset, -1);
		fx.transform.SetParent(m_Caster.VisualTransform, true);
	}
	
	private void AddExplosion()
	{
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_ExplodeSfx, 1.0f, 0.0f);
		PlayingFX fx = PlayComboFX(m_TypedData.m_ExplosionFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime+3, m_RemainingTime);
		fx.transform.SetParent(m_Caster.VisualTransform, true);
		// The offset is added in the caster's local space after parenting, so with the default 7.5
		// the explosion sits above the visual transform on its local y axis.
		Vector3 pos = fx.transform.localPosition;
		pos.y += m_TypedData.m_ExplosionFxYOffset;
		fx.transform.localPosition = pos;
		GameObject child = fx.gameObject.GetComponent<FXReference>().ChildFx;
		FXStartColor startCol = child.GetComponent<FXStartColor>();
		startCol.SetColor(m_TypedData.m_ExplosionFxColorArray);
	}

	protected override void CallConjurationDoneEvent()
	{
		// Reports the caster's visual transform as the source of the finished conjuration.
		ConjurationDone(m_Caster.VisualTransform, this);
	}
	
	public override void ManagePhaseDone(bool aIsPhaseCanceled)
	{
		// Stopping the wait prevents the blending effect from spawning after the phase has ended.
		if(m_WaitCloverFx != null)
		{
			StopCoroutine(m_WaitCloverFx);
			m_WaitCloverFx = null;
		}

		if(m_EnemyList != null)
		{
			// Only the bookkeeping is dropped; this method does not end the stuns it applied.
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
	}
}
