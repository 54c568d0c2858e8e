/*
 * Runs the dragon conjuration phase. Initialisation plays a roar and an activation effect parented
 * to the caster's overhead transform. Each CoroutineUpdate call stuns every living enemy not yet
 * in m_EnemyList and records it, so each enemy is handled once per phase. Completion reports the
 * caster's transform, and ManagePhaseDone drops the list without ending any stun.
 */
using System;
using BelmeZa;
using System.Collections.Generic;
using UnityEngine;


public class DragonConjuration : ComboPowerConjuration
{
	private DragonConjurationData m_TypedData;
	private List<CharacterController> m_EnemyList;

	public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as DragonConjurationData;
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_RoarSfx);

		CreateActivateFx(m_Caster.KnightVisualRef.OverheadTransform);
		m_EnemyList = new List<CharacterController>();
	}

	protected override void CoroutineUpdate()
	{
		// The enemies are copied to an array before the loop adds to m_EnemyList, the list they
		// were filtered against.
		CharacterController[] l_Enemies = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
		for (int i = 0; i < l_Enemies.Length; i++)
		{
			if (l_Enemies[i] != null && !l_Enemies[i].IsDead())
			{
				m_EnemyList.Add(l_Enemies[i]);
				AddStunnedEffect(l_Enemies[i]);
			}
		}
	}

	private void CreateActivateFx(Transform a_Transform)
	{
		PlayingFX l_ActivateFx = PlayComboFX(m_TypedData.m_ActivateFx, a_Transform.position, Vector3.zero, m_Duration, m_Duration - m_TypedData.m_ActivateFxFadeDuration);
		l_ActivateFx.transform.SetParent(a_Transform);
	}

	private void AddStunnedEffect(CharacterController a_Enemy)
	{
		// An enemy that already has a StunnedEffect is still recorded. It keeps its current stun
		// instead of getting one lasting m_ParalyzeDuration.
		StunnedEffect l_Effect = a_Enemy.GetComponent<StunnedEffect>();

		if (l_Effect != null)
		{
			return;
		}

		l_Effect = a_Enemy.AddStatusEffect<StunnedEffect>(m_PowerData.PowerColor);

		if (l_Effect != null)
		{
			StatusEffectData l_Data = new StatusEffectData();
			l_Data.m_Duration		= m_TypedData.m_ParalyzeDuration;
			l_Data.m_StatusClass	= typeof(StunnedEffect);
			l_Data.m_PowerColor		= m_PowerData.PowerColor;
			l_Data.m_PowerElement 	= m_PowerData.m_PowerElement;
			l_Effect.Init(l_Data);
		}
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(m_Caster.transform, this);
	}

	public override void ManagePhaseDone( Boolean aIsPhaseCanceled )
	{
		if (m_EnemyList != null)
		{
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
	}
}
