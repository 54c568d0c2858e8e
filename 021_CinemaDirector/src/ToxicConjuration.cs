/*
 * Runs the toxic conjuration phase, which confuses enemies. It places itself at the centre of the
 * current combat zone, or at the caster if there is no zone. On every update it applies a confuse
 * crowd control to each targetable enemy that is not immune. m_EnemyList records who has been
 * confused, so each enemy is affected at most once per phase, even if it is still present on later
 * updates. ManagePhaseDone drops the list, which also stops further updates from applying effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToxicConjuration : ComboPowerConjuration
{
  private const string CONFUSED_ID = "ToxicConjurationConfuse";
  
  private ToxicConjurationData m_TypedData;
  private List<CharacterController> m_EnemyList;

  public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
  {
    base.InitialisePhase(aPhaseData, aPowerData);
    m_TypedData = aPhaseData as ToxicConjurationData;

    CombatZone combatZone = EnemySpawnManager.Instance.GetCurrentCombatZone();
    // The transform position is also what CallConjurationDoneEvent passes on when the conjuration
    // finishes.
    transform.position = combatZone != null ? combatZone.m_Center.position : m_Caster.Position;

    m_EnemyList = new List<CharacterController>();

    GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx);

    AddImpactPointFx();
  }
  protected override void CoroutineUpdate()
  {
    base.CoroutineUpdate();

    // The list is null after ManagePhaseDone, which disables this update.
    if (m_EnemyList == null)
    {
      return;
    }

    // Enemies spawned mid-phase appear in this list on a later update and get confused then.
    CharacterController[] newEnemies = CombatEnemyUtil.GetTargetableEnemyList().ToArray();
    for (int index = 0, count = newEnemies.Length; index < count; ++index)
    {
      CharacterController newEnemy = newEnemies[index];
      // Immune enemies are not added to the list, so they are checked again on every update.
      if (newEnemy != null && !(newEnemy.IsImmuneToCrowdControl) && !m_EnemyList.Contains(newEnemy))
      {
        AddConfuseEffect(newEnemy);
        m_EnemyList.Add(newEnemy);
      }
    }
  }

  #region Crowd Control
  private void AddConfuseEffect(CharacterController a_Enemy)
  {
    a_Enemy.GetCrowdControlled(new CrowdControlledInfo(CONFUSED_ID, typeof(ConfusedBehaviour), ECrowdControlPriority.MIN, m_PowerData.PowerColor,
      new object[]
        {
          m_TypedData.m_ConfuseDuration,
          EFX.NONE,
          m_TypedData.m_IntoxicationFx,
          "Power"
        }
      )); 
  }
  #endregion Crowd Control

  #region Impact Point FX
  private void AddImpactPointFx()
  {
    PlayComboFX(m_TypedData.m_ImpactPointFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + DEFAULT_FX_FADE_OUT, m_RemainingTime);
  }
  #endregion Impact Point FX

  protected override void CallConjurationDoneEvent()
  {
    // Passes this transform, placed at the zone centre or the caster, as the conjuration's result.
    ConjurationDone(transform, this);
  }

  public override void ManagePhaseDone(bool aIsPhaseCanceled)
  {
    if (m_EnemyList != null)
    {
      m_EnemyList.Clear();
      m_EnemyList = null;
    }
  }
}
