/*
 * Blinds the enemies during the light conjuration. Initialisation plays the appear sound, places
 * the object ahead of the caster, flashes the camera white and creates an empty list of affected
 * enemies. Each CoroutineUpdate call finds living enemies not yet in that list, confuses them and
 * records them, so each enemy is affected once per phase. ManagePhaseDone only drops the list.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

public class LightConjuration : ComboPowerConjuration
{
	private const string BLIND_CONFUSED_ID = "LightConjurationBlindConfuse";

	private LightConjurationData m_TypedData;

	private List<CharacterController> m_EnemyList;
	
	public override void InitialisePhase( ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData )
	{
		base.InitialisePhase(aPhaseData, aPowerData);

		// The as cast gives null for any other data type. The next line would then throw.
		m_TypedData = aPhaseData as LightConjurationData;

		MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_AppearSfx, 1f, 0f);

		// With an offset of 3, the object sits 3 units along the caster's forward direction.
		transform.position = m_Caster.Position + m_Caster.transform.forward * m_TypedData.m_EnergyBallFxOffset;

		AddWhiteFlash();
		
		m_EnemyList = new List<CharacterController>();
	}
	
	protected override void CoroutineUpdate()
	{
		// The loop walks this copied array, so adding to m_EnemyList inside the loop cannot change
		// what is being walked.
		CharacterController[] enemyArray = CombatEnemyUtil.GetEnemyAliveListExcept(m_EnemyList).ToArray();
		
		for ( int i = 0; i < enemyArray.Length; ++i )
		{
			// Null or dead entries are not recorded, so a later call can pick them up again.
			if ( enemyArray[i] != null && !enemyArray[i].IsDead() )
			{
				m_EnemyList.Add(enemyArray[i]);

				AddBlindEffect(enemyArray[i]);
			}
		}
	}

	private void AddWhiteFlash()
	{
        // No flash happens if the camera has no CameraFlashController. The duration is set before
        // WhiteFlash so that this flash uses it.
        CameraFlashController flash = MonoSingleton<CombatManager>.Instance.GetCamera.GetComponent<CameraFlashController>();
        if (flash)
        {
            flash.m_FlashDuration = m_TypedData.m_FlashDuration;
            flash.WhiteFlash();
        }
	}

	private void AddBlindEffect( CharacterController a_Enemy )
	{
		// Applies ConfusedBehaviour at minimum priority with this power's color, effect duration
		// and confusion effect.
		a_Enemy.GetCrowdControlled (new CrowdControlledInfo (BLIND_CONFUSED_ID, 
		                                                     typeof(ConfusedBehaviour), 
		                                                     ECrowdControlPriority.MIN, 
		                                                     m_PowerData.PowerColor,
		                                                     m_TypedData.m_EffectDuration,
		                                                     EFX.NONE,
		                                                     m_TypedData.m_BlindConfuseFx,
		                                                     "Power"));
	}

	protected override void CallConjurationDoneEvent()
	{
		ConjurationDone(transform, this);
	}
	
	/// <summary>
	/// Drops the list of tracked enemies. The confusion already applied to them is not released
	/// here.
	/// </summary>
	public override void ManagePhaseDone( bool aIsPhaseCanceled )
	{
		if ( m_EnemyList != null )
		{
			m_EnemyList.Clear();
			m_EnemyList = null;
		}
	}
}
