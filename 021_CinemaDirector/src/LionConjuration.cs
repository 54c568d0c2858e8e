/*
 * Makes the living enemies flee from the caster during the lion conjuration. InitialisePhase moves
 * the object to the caster, plays an activation effect turned toward the camera and a roar, and
 * builds one flee setup with unlimited range. Each CoroutineUpdate call fears enemies not yet
 * recorded and records them. ManagePhaseDone releases the fear from every recorded enemy by its
 * ID, then drops the list.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;

public class LionConjuration : ComboPowerConjuration 
{
	private const string CROWD_CONTROL_FEAR_ID = "LionConjurationFeared";

	private LionConjurationData m_TypedData;

	private List<CharacterController> m_EnemyList;

	private FleeParams m_FleeParams;
	
	public override void InitialisePhase( ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		m_TypedData = aPhaseData as LionConjurationData;
		
		transform.position = m_Caster.Position;
		
		PlayingFX fx = PlayComboFX(m_TypedData.m_ActivateFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime);
		// The look-at target is set only when a camera exists. The effect must carry SimpleLookat.
		if ( MonoSingleton<CombatManager>.Instance.GetCamera != null )
		{
			fx.gameObject.GetComponent<SimpleLookat>().target = MonoSingleton<CombatManager>.Instance.GetCamera.gameObject;
		}

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_RoarSfx, 1f, 0f);

		// This one FleeParams object is passed to every feared enemy.
		m_FleeParams = new FleeParams();
		m_FleeParams.m_Duration = m_TypedData.m_FearDuration;
		m_FleeParams.m_CasterGO = m_Caster.gameObject;
		m_FleeParams.m_FleeRange = float.MaxValue;
		m_FleeParams.m_Icon = EFX.FEAR_ICON;
		m_FleeParams.m_PoolName = "Power";
		
		m_EnemyList = new List<CharacterController>();
	}

	protected override void CoroutineUpdate()
	{
		// After ManagePhaseDone the list is null, so later update calls do nothing.
		if ( m_EnemyList == null )
		{
			return;
		}

		CharacterController[] enemyArray = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
		
		for ( int i = 0; i < enemyArray.Length; ++i )
		{
			// The Contains check means each enemy is feared at most once per phase.
			if ( enemyArray[i] != null && !enemyArray[i].IsDead() && !m_EnemyList.Contains(enemyArray[i]) )
			{
	            enemyArray[i].GetCrowdControlled(new CrowdControlledInfo(CROWD_CONTROL_FEAR_ID,
	                                                                      typeof(FleeBehaviour),
	                                                                      ECrowdControlPriority.FEARED,
	                                                                      m_PowerData.PowerColor,
	                                                                      m_FleeParams));
	            
	            m_EnemyList.Add(enemyArray[i]);
			}
		}
	}
	
	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(transform, this);
	}
	
	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		if ( m_EnemyList != null )
		{
            int count = m_EnemyList.Count;
            for ( int i = 0; i < count; ++i )
            {
                // Release uses the same ID the fear was applied with. Entries were not null when
                // they were added.
                m_EnemyList[i].ReleaseCrowdControl(CROWD_CONTROL_FEAR_ID);
            }

			m_EnemyList.Clear();
			m_EnemyList = null;
		}
	}
}
