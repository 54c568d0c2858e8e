/*
 * Turns every targetable enemy into a sheep and confuses it for a set duration when the
 * conjuration starts, and undoes both when the phase ends. InitialisePhase plays glow effects on
 * the caster, magic dust and the appear sound, then processes the enemies present at that moment.
 * Each processed enemy gets a TransformationEffect status and a confused crowd control, and is
 * recorded in m_EnemyList. ManagePhaseDone walks that list, ends transformations this caster
 * applied, and interrupts the confusion by its shared ID, on both cancel and normal end.
 */
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public class MagicConjuration : ComboPowerConjuration
{
	/// <summary>
	/// Key under which the confusion is registered, and later looked up in CrowdControlledList to
	/// cancel it.
	/// </summary>
	private const string CONFUSED_ID = "MagicConjurationConfused";
	
	private MagicConjurationData m_TypedData;
	private List<CharacterController> m_EnemyList;

	public override void InitialisePhase (ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
	{
		base.InitialisePhase(aPhaseData, aPowerData);
		m_TypedData = aPhaseData as MagicConjurationData;
		m_EnemyList = new List<CharacterController>();
		
		AddMechGlow(m_Caster.VisualTransform);
		// The dust is placed at the world point CombatEnemyUtil gives for the combat camera at
		// ratio (0.5, 0.5), not at the caster.
		AddMagicDust(CombatEnemyUtil.GetWorldPositionByRatio(MonoSingleton<CombatManager>.Instance.GetCamera, new Vector2(0.5f, 0.5f), 100));
		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSFX , 1f , 0.0f);
		TransformAllEnemy();
	}

	private void AddMechGlow(Transform a_Transform)
	{
		PlayingFX chargingFx = PlayComboFX(m_TypedData.m_ChargingFx, a_Transform.position, Vector3.zero, m_RemainingTime, -1f);
		chargingFx.transform.SetParent(a_Transform, true);
		
		PlayingFX mechAuraFx = PlayComboFX(m_TypedData.m_MechAuraFx, a_Transform.position, Vector3.zero, m_RemainingTime, -1f);
		mechAuraFx.transform.SetParent(a_Transform, true);
	}

	private void AddMagicDust(Vector3 a_Pos)
	{
		PlayComboFX(m_TypedData.m_MagicDustFx, a_Pos, Vector3.zero, m_RemainingTime, -1f);
	}

	private void TransformAllEnemy()
	{
		// ToArray makes a copy, so if applying effects changes the targetable list, the loop is
		// not disturbed.
		foreach(CharacterController enemy in CombatEnemyUtil.GetTargetableEnemyList().ToArray())
		{
			// Enemies immune to crowd control are skipped entirely. The Contains check keeps any
			// enemy from being processed twice.
			if(enemy != null && enemy.IsImmuneToCrowdControl == false && !m_EnemyList.Contains(enemy))
			{
				TransformEnemy(enemy);
				AddConfuseEffect(enemy);
				m_EnemyList.Add(enemy);
			}
		}
	}

	private void TransformEnemy(CharacterController a_Enemy)
	{
		// An enemy already carrying a TransformationEffect gets no new one and no transform sound,
		// but TransformAllEnemy still confuses and records it.
		TransformationEffect effect = a_Enemy.GetComponent<TransformationEffect>();
		if(effect != null)
		{
			return;
		}

		effect = a_Enemy.AddStatusEffect<TransformationEffect>(m_PowerData.PowerColor, false);
		if (effect != null)
		{
			TransformationEffectData data = new TransformationEffectData()
			{
				m_Duration = m_TypedData.m_EffectDuration,
				m_StatusEffectFX = m_TypedData.m_SheepFx,
				m_PoolName = "Power",
				m_PowerColor = m_PowerData.PowerColor,
				m_PowerElement = m_PowerData.m_PowerElement, 
				m_StatusClass = typeof(TransformationEffect)
			};
			effect.Init(data);
		}
        
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(m_TypedData.m_TransformSFX, a_Enemy.transform);
	}

	private void AddSmokeFx(Vector3 a_Pos)
	{
		PlayingFX fx = PlayComboFX(m_TypedData.m_SmokePuffFx, a_Pos, Vector3.zero, m_TypedData.m_SmokePuffFxDuration, m_TypedData.m_SmokePuffFxFade + m_TypedData.m_SmokePuffFxDuration);
		FXReference reference = fx.GetComponent<FXReference>();
		reference.ChildFx.GetComponent<FXStartColor>().SetColor(m_TypedData.m_SmokePuffFxColorArray);
	}

	private void AddConfuseEffect(CharacterController a_Enemy)
	{
		// The object array is passed to ConfusedBehaviour in this order: duration, EFX.NONE, aura
		// effect, pool name.
		a_Enemy.GetCrowdControlled(new CrowdControlledInfo(CONFUSED_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, m_PowerData.PowerColor, new object[] { m_TypedData.m_EffectDuration, EFX.NONE, m_TypedData.m_TransformationAuraFx, "Power" }));
	}

	protected override void CallConjurationDoneEvent()
	{
		// Reports the caster's own transform, not its visual transform.
		ConjurationDone(m_Caster.transform, this);
	}

	#region IConjuration implementation
	private void CancelEffectAndBehaviour(CharacterController a_Enemy)
	{
		TransformationEffect effect = a_Enemy.GetComponent<TransformationEffect>();
		// Only a transformation whose Caster is this caster's GameObject is ended, so one from
		// another caster keeps running.
		if(effect != null && effect.Caster == m_Caster.gameObject)
		{
			effect.EndEffect();
		}

		// The confusion is found by ID alone and interrupted whoever applied it.
		if(a_Enemy.CrowdControlledList.ContainsKey(CONFUSED_ID))
		{
			a_Enemy.CrowdControlledList[CONFUSED_ID].Behavior.OnInterrupted();
		}
	}

	public override void ManagePhaseDone (bool aIsPhaseCanceled)
	{
		if(m_EnemyList != null)
		{
			// The count is read once before the loop, so the loop covers exactly the enemies
			// recorded at InitialisePhase.
			for(int i = m_EnemyList.Count, e = 0; e < i; e++)
			{
				if(m_EnemyList[e] != null)
				{
					CancelEffectAndBehaviour(m_EnemyList[e]);
				}
			}
		}
	}
	#endregion
}
