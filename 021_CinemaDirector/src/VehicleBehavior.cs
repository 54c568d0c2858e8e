/*
 * Runs the vehicle behaviour phase. It plays an area fx whose rotation tween target comes from the
 * data, and it shows the fx child and plays the sound that match the caster's knight type. A
 * TargetHelper without a remove callback hits each enemy once as it enters the radius. Once the
 * elapsed time goes past m_AOEFxDuration, the helper is deleted and hits stop. ManagePhaseDone
 * deletes the helper only when the phase is cancelled, and it always hides the active child fx.
 */
using System.Collections.Generic;
using UnityEngine;

public class VehicleBehavior : ComboPowerBehavior
{
  /// <summary>
  /// Index passed to FXReference.GetSpecificScript to fetch the TweenRotation whose target is
  /// overridden.
  /// </summary>
  private const int TWEEN_INDEX = 5;

  private VehicleBehaviorData m_TypedData;
  private GameObject m_ChildFx;

  private TargetHelper m_TargetHelper;
  private HitData m_HitData;

  public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
  {
    base.InitialisePhase(aPhaseData, aPowerData);

    m_TypedData = aPhaseData as VehicleBehaviorData;

    m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, m_TypedData.m_AttackColor, m_PowerData.PowerColor);
    m_HitData.HitFX = m_TypedData.m_ExplosionFx;
    m_HitData.HitFXColors = m_TypedData.m_ExplosionFxColorList;
    m_HitData.FxPoolName = "Power";

    GameAudioManager.Instance.Play2DSound(m_TypedData.m_AppearSfx);

    AddAOEFx();
  }
  private void AddAOEFx()
  {
    // Hides any child fx left active by a previous call before picking a new one.
    if (m_ChildFx != null)
    {
      m_ChildFx.SetActive(false);
    }

    PlayingFX aoeFx = PlayComboFX(m_TypedData.m_AOEFx, transform.position, Vector3.zero, m_RemainingTime, -1);
    FXReference fxReference = aoeFx.gameObject.GetComponent<FXReference>();
    TweenRotation tweenRotation = fxReference.GetSpecificScript(TWEEN_INDEX) as TweenRotation;
    tweenRotation.to = m_TypedData.m_ToRotation;

    EKnightType knightType = MechUtil.GetKnightTypeByMechType(m_Caster.GetKnightType());
    // The sound name is m_VehiclePrefixSfx followed by the knight type's enum name.
    GameAudioManager.Instance.Play2DSound(m_TypedData.m_VehiclePrefixSfx + knightType.ToString());
    // The knight type's enum value is used directly as the child index, so the children must be
    // ordered to match the enum.
    m_ChildFx = fxReference.GetSpecificChild((int)knightType);
    m_ChildFx.SetActive(true);

    CreateTargetHelper();
  }

  public override void ActivateEffects()
  {
  }

  protected override void CoroutineUpdate()
  {
    if (m_TargetHelper != null)
    {
      m_TargetHelper.UpdateTargets();

      // Elapsed time is m_Duration - m_RemainingTime. With a 6 s duration and 1.7 s left, 4.3 s
      // have elapsed, which is past 4.2, so the helper is deleted.
      if (m_Duration - m_RemainingTime > m_TypedData.m_AOEFxDuration)
      {
        DeleteTargetHelper();
      }
    }
  }

  #region TargetHelper
  public void CreateTargetHelper()
  {
    m_TargetHelper = new TargetHelper();
    m_TargetHelper.OnCharacterAdded = OnCharacterAdded;
    m_TargetHelper.RefreshTargetRule = RefreshTargetRule;
  }
  public void DeleteTargetHelper()
  {
    if (m_TargetHelper != null)
    {
      m_TargetHelper.OnCharacterAdded = null;
      m_TargetHelper.RefreshTargetRule = null;

      m_TargetHelper.ClearTargets();
      m_TargetHelper = null;
    }
  }

  private void OnCharacterAdded(CharacterController aCharacter)
  {
    // Untargetable enemies that enter are skipped. Without a remove callback they are not hit
    // later unless the helper raises the add callback for them again.
    if (!aCharacter.IsTargetable())
    {
      return;
    }

    aCharacter.ReceiveHit(m_HitData);
  }

  private List<CharacterController> RefreshTargetRule()
  {
    // Range is measured from this behaviour's own position, which stays fixed rather than
    // following the caster.
    return CombatEnemyUtil.FindEnemiesInRange(transform.position, m_TypedData.m_Radius);
  }
  #endregion TargetHelper

  #region Phase Done
  public override void ManagePhaseDone(bool aIsPhaseCanceled)
  {
    if (aIsPhaseCanceled)
    {
      DeleteTargetHelper();
    }

    if (m_ChildFx != null)
    {
      m_ChildFx.SetActive(false);
      m_ChildFx = null;
    }
  }
  #endregion Phase Done

}
