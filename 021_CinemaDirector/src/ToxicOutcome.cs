/*
 * Runs the toxic outcome phase: a poison area that follows the caster. InitialisePhase builds the
 * shared hit data, then plays the area fx parented to the caster's visual transform. On every
 * update, the TargetHelper finds enemies within m_AOERadius of the caster. Enemies that enter get
 * a damage-over-time effect lasting for the time left in the phase, and enemies that leave have
 * this caster's effect ended. The looping sound starts in ActivateEffects. ManagePhaseDone deletes
 * the helper and stops the loop, at once if the phase was cancelled and with a fade-out otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ToxicOutcome : ComboPowerOutcome
{
  private ToxicOutcomeData m_TypedData;
  /// <summary>
  /// Null when no loop is playing, either because Play2DSound returned null or because the
  /// completion callback cleared it.
  /// </summary>
  private AudioObject m_LoopSfx;

  private TargetHelper m_TargetHelper;
  private HitData m_HitData;

  public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
  {
    base.InitialisePhase(aPhaseData, aPowerData);

    m_TypedData = aPhaseData as ToxicOutcomeData;

    // All poison effects this outcome creates share this one hit data object.
    m_HitData = CreateComboHitData(m_TypedData.m_FlatDamage, m_TypedData.m_AttackPowerPercent, Color.yellow, m_PowerData.PowerColor);
    m_HitData.HitSoundName = m_TypedData.m_PoisonSfx;
        m_HitData.HitFX = m_TypedData.m_HitFx;
        m_HitData.HitFXColors = m_TypedData.m_HitFxColorArray;
        m_HitData.FxPoolName = "Power";

    AddAOEFx();
  }

  public override void ActivateEffects()
  {
    AddLoopSfx();
  }

  protected override void CoroutineUpdate()
  {
    // The helper is created by AddAOEFx during initialisation and removed in ManagePhaseDone.
    if (m_TargetHelper != null)
    {
      m_TargetHelper.UpdateTargets();
    }
  }
  private void AddPoisonEffect(CharacterController a_Character)
  {
    // A character that already carries this caster's DoT as its first DoT component is left alone,
    // so entering twice does not stack effects.
    DamageOverTimeEffect statusEffect = a_Character.gameObject.GetComponent<DamageOverTimeEffect>();
    if (statusEffect != null && statusEffect.Caster == m_Caster)
    {
      return;
    }

    statusEffect = a_Character.AddStatusEffect<DamageOverTimeEffect>(m_PowerData.PowerColor, false);
    if (statusEffect != null)
    {
      var statusEffectData = new DamageOverTimeData
      {
        m_Duration = m_RemainingTime,
        HitFrequency = m_TypedData.m_PoisonTick,
        m_HitData = m_HitData,
        m_PowerColor = m_PowerData.PowerColor,
        m_PowerElement = m_PowerData.m_PowerElement,
        m_KnightEffectFX = m_TypedData.m_TrailFx,
        m_EffectFXPoolName = "Power",
        m_CustomParent = a_Character.transform,
        m_Caster = m_Caster,
        m_StatusClass = typeof(DamageOverTimeEffect)
      };

      statusEffect.Init(statusEffectData);
    }
  }

  #region AOE FX
  private void AddAOEFx()
  {
    PlayingFX aoeFx = PlayComboFX(m_TypedData.m_AOEFx, m_Caster.VisualTransform.position, Vector3.zero, m_RemainingTime + 3f, m_RemainingTime);
    // Keeping the world position while parenting makes the fx follow the caster from where it
    // started.
    aoeFx.transform.SetParent(m_Caster.VisualTransform, true);

    CreateTargetHelper();
  }

  public void CreateTargetHelper()
  {
    m_TargetHelper = new TargetHelper();
    m_TargetHelper.OnCharacterAdded = OnCharacterAdded;
    m_TargetHelper.OnCharacterRemoved = OnCharacterRemoved;
    m_TargetHelper.RefreshTargetRule = RefreshTargetRule;
  }
  public void DeleteTargetHelper()
  {
    if (m_TargetHelper != null)
    {
      m_TargetHelper.OnCharacterAdded = null;
      m_TargetHelper.OnCharacterRemoved = null;
      m_TargetHelper.RefreshTargetRule = null;

      m_TargetHelper.ClearTargets();
      m_TargetHelper = null;
    }
  }

  private void OnCharacterAdded(CharacterController a_Character)
  {
    AddPoisonEffect(a_Character);
  }
  private void OnCharacterRemoved(CharacterController a_Character)
  {
    // Only the first DoT component is checked, and it is ended only if this caster applied it.
    DamageOverTimeEffect statusEffect = a_Character.GetComponent<DamageOverTimeEffect>();
    if (statusEffect != null && statusEffect.Caster == m_Caster)
    {
      statusEffect.EndEffect();
    }
  }

  private List<CharacterController> RefreshTargetRule()
  {
    // Range is measured from the caster's visual position, so the area moves with the caster.
    return CombatEnemyUtil.FindEnemiesInRange(m_Caster.VisualTransform.position, m_TypedData.m_AOERadius);
  }

  private void AddDoTFx(Vector3 a_Pos)
  {
    if (m_TypedData.m_DoTFx != null)
    {
      PlayComboFX(m_TypedData.m_DoTFx, a_Pos, Vector3.zero, m_RemainingTime, m_RemainingTime - m_TypedData.m_DoTFxFade);
    }
  }
  #endregion AOE FX

  #region Loop SFX
  private void AddLoopSfx()
  {
    m_LoopSfx = GameAudioManager.Instance.Play2DSound(m_TypedData.m_LoopSfx);
    if (m_LoopSfx != null)
    {
      m_LoopSfx.SetPlayingCompleteCallback((IAudioObject aAudioObject) =>
      {
        // Clearing the reference after playback keeps ManagePhaseDone from stopping a sound that
        // has already finished.
        m_LoopSfx = null;
      });
    }
  }
  #endregion Loop SFX

  #region Phase Done
  public override void ManagePhaseDone(bool aIsPhaseCanceled)
  {
    DeleteTargetHelper();

    // A cancelled phase cuts the loop at once. A normal end fades it over m_LoopSfxFadeOut
    // seconds.
    if (aIsPhaseCanceled)
    {
      if (m_LoopSfx != null)
      {
        m_LoopSfx.Stop();
      }
    }
    else
    {
      if (m_LoopSfx != null)
      {
        m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeOut);
      }
    }
  }
  #endregion Phase Done

}
