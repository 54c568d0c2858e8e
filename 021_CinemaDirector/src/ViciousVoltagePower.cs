/*
 * Runs a lightning power cast either by mCaster or, when that is null, by mEnemyCaster with
 * reduced damage. UnleashPower builds the hit data, starts the sounds and aura, and picks a
 * ground-level spawn point: the combat zone center during a fight, otherwise the caster's
 * position. It then starts WaitAndSpawnZone, which spawns the portal, spirit and zone after one
 * second and subscribes to the spirit's animation events, and Fadeout, which retires the spirit
 * before the duration ends. Those animation events drive OnSpiritAttack: a charge-up effect, then
 * a strike that hits targets in range, pads with decorative bolts and schedules smoke.
 * ManagePowerDone stops coroutines, shake and loop sound, and unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class ViciousVoltagePower : Power 
{
  #region Private Member Variables
  /// <summary>
  /// Set in Cast: 1 for mCaster, m_BossDmgRatio for mEnemyCaster. UnleashPower multiplies the
  /// attack power percent by it.
  /// </summary>
  private float m_DmgRatio = 0;

  private ViciousVoltageData m_TypedPowerData = null;
  /// <summary>
  /// The active caster; used for hit attribution, the fallback spawn position and choosing which
  /// side gets hit.
  /// </summary>
  private CharacterController m_PowerCaster = null;

  /* FX & Event */
  private Vector3 m_SpawnPoint = Vector3.zero;
  /// <summary>
  /// These three are filled in WaitAndSpawnZone one second after unleash. Spirit events only arrive
  /// after the subscription made there, so m_SpiritHead is set before OnSpiritAttack uses it.
  /// </summary>
  private Animator m_SpiritAnimator = null;
  private EventProxy m_SpiritEventProxy = null;
  private Transform m_SpiritHead = null;

  /* Combat Cam */
  private CombatCamera m_CombatCam = null;

  private HitData m_HitData = null;

  /// <summary>
  /// Handle to the looping sound, faded out in Fadeout and stopped in ManagePowerDone.
  /// </summary>
  private AudioObject m_LoopSFX = null;

  /// <summary>
  /// Characters hit by the latest strike. Its count sets how many decorative bolts are added, and
  /// DoZapOutcome empties it after placing smoke.
  /// </summary>
  private List<CharacterController> m_ZappedOpponents = new List<CharacterController>();
  #endregion

  #region Public Methods
  public override void Cast()
  {
    m_TypedPowerData = mPowerData.SpecificData as ViciousVoltageData;

    if (mCaster != null)
    {
      m_PowerCaster = mCaster;
      m_DmgRatio = 1.0f;

      mCaster.CastPower(m_TypedPowerData.GenericData.PowerID,
                        UnleashPower,
                        null);
    }
    else
    {
      m_PowerCaster = mEnemyCaster;
      // This branch does not hand UnleashPower to anyone; activation goes through
      // PowerActivationManager with the data's duration.
      PowerActivationManager.Instance.ActivatePower(EPower.VICIOUS_VOLTAGE,
                                                    m_TypedPowerData.Duration,
                                                    false);

      m_DmgRatio = m_TypedPowerData.m_BossDmgRatio;
    }
  }

  public override void UnleashPower()
  {
    base.UnleashPower();

    //+ FX & SFX
    m_HitData = new HitData(m_TypedPowerData.m_FlatDamage,
                            m_PowerCaster,
                            mPowerData.m_PowerElement);

    m_HitData.PowerColor = mPowerData.PowerColor;
    // Example: m_AttackPower 20 with an enemy caster and ratio 0.5 gives 10 percent.
    m_HitData.AttackPowerPercent = m_TypedPowerData.m_AttackPower * m_DmgRatio;

    GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Appear_SFX);
    m_LoopSFX = GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Loop_SFX);

    if (EnemySpawnManager.Instance.IsFightOngoing)
    {
      // The spawn point is flattened to y = 0. The combat camera is only fetched during a fight,
      // so camera shake happens only then.
      m_SpawnPoint = EnemySpawnManager.Instance.GetCurrentCombatZone().m_Center.position.uSetY(0.0f);
      m_CombatCam = CombatManager.Instance.GetCombatCamera;
    }
    else
    {
      m_SpawnPoint = m_PowerCaster.Position.uSetY(0.0f);
    }

    PlayAuraFX(m_TypedPowerData.m_ForbiddenAuraFX,
               m_TypedPowerData.m_ForbiddenAuraFXColors);
    
    // Starting the coroutines by name lets StopAllCoroutines in ManagePowerDone cancel both.
    StartCoroutine("WaitAndSpawnZone");
    StartCoroutine("Fadeout");
  }

  private IEnumerator WaitAndSpawnZone()
  {
    yield return new WaitForSeconds(1.0f);

    PlayPowerFX(m_TypedPowerData.m_PortalFX,
                m_SpawnPoint,
                Vector3.zero,
                GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                GetDuration());

    FXReference spiritRef = PlayPowerFX(m_TypedPowerData.m_SpiritFX,
                                        m_SpawnPoint,
                                        Vector3.zero,
                                        GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                                        GetDuration()).GetComponent<FXReference>();

    // Child 0 of the spirit effect holds the animator, and child 1 is the head used as the origin
    // of every bolt.
    m_SpiritAnimator = spiritRef.GetSpecificChild(0).GetComponent<Animator>();
    m_SpiritEventProxy = m_SpiritAnimator.GetComponent<EventProxy>();
    // ManagePowerDone removes this subscription.
    m_SpiritEventProxy.OnAnimationEvent += OnSpiritAttack;
    m_SpiritHead = spiritRef.GetSpecificChild(1).transform;

    PlayZoneFX(m_TypedPowerData.m_ForbiddenZoneFX,
               m_TypedPowerData.m_ForbiddenZoneFXColors,
               m_SpawnPoint,
               null);
  }

  /// <summary>
  /// Handles the spirit's animation events by name; any other event string is ignored.
  /// </summary>
  private void OnSpiritAttack(string aEvent)
  {
    if (aEvent == "SpiritChargeUp")
    {
      {
        FXReference chargeUp = PlayPowerFX(m_TypedPowerData.m_BossLightningBurstFX,
                                           m_SpawnPoint,
                                           Vector3.zero,
                                           m_TypedPowerData.m_ZapDuration,
                                           m_TypedPowerData.m_ZapDuration).GetComponent<FXReference>();

        // Child 1 of the charge-up effect is moved to the spirit head and parented to it, so it
        // follows the head's animation.
        Transform trfm = chargeUp.GetSpecificChild(1).transform;
        trfm.position = m_SpiritHead.position;
        trfm.SetParent(m_SpiritHead);
      }
    }
    else if (aEvent == "SpiritAttack")
    {
      GameAudioManager.Instance.Play2DSound(m_TypedPowerData.m_Lightning_SFX);

      if (m_CombatCam != null)
        m_CombatCam.AddCameraShake(m_TypedPowerData.m_CameraShake);

      // For each target, a chain is drawn from the head to the target and parented at both ends so
      // it tracks movement. The target is recorded, a burst plays, and the hit lands.
      GetValidTargets(m_SpawnPoint, m_TypedPowerData.m_ForbiddenZoneRadius).uForEach(aCharacter =>
      {
        FXReference lightningChain = PlayPowerFX(m_TypedPowerData.m_LightningChainFX,
                                                 m_SpawnPoint,
                                                 Vector3.zero,
                                                 m_TypedPowerData.m_ZapDuration,
                                                 m_TypedPowerData.m_ZapDuration).GetComponent<FXReference>();

        Transform startPos = lightningChain.GetSpecificChild(0).transform;
        Transform endPos = lightningChain.GetSpecificChild(1).transform;

        startPos.position = m_SpiritHead.position;
        startPos.SetParent(m_SpiritHead);

        endPos.position = aCharacter.transform.position;
        endPos.SetParent(aCharacter.transform);

        m_ZappedOpponents.Add(aCharacter);

        PlayPowerFX(m_TypedPowerData.m_ElectrocuteBurstFX,
                    aCharacter.Position,
                    Vector3.zero,
                    m_TypedPowerData.m_ZapDuration + m_TypedPowerData.m_ZapFadeoutDuration,
                    m_TypedPowerData.m_ZapDuration);

        aCharacter.ReceiveHit(m_HitData);
      });

      // Padding loop starting at the hit count. With 2 hits and a minimum of 6, it adds 4
      // decorative bolts; with 6 or more hits, it adds none.
      for (int i = m_ZappedOpponents.Count; i < m_TypedPowerData.m_MinZapTarget; ++i)
      {
        Vector3 randDir = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f),
                                      0.0f,
                                      UnityEngine.Random.Range(-1.0f, 1.0f));
        randDir.Normalize();

        // The bolt lands 1 unit inside the zone edge: with radius 6, it lands 5 units from the
        // center.
        Vector3 randVec = m_SpawnPoint + randDir * (m_TypedPowerData.m_ForbiddenZoneRadius - 1.0f);

        /* VFX */
        FXReference lightningChain = PlayPowerFX(m_TypedPowerData.m_LightningChainFX,
                                                 randVec,
                                                 Vector3.zero,
                                                 m_TypedPowerData.m_ZapDuration,
                                                 m_TypedPowerData.m_ZapDuration).GetComponent<FXReference>();

        Transform startPos = lightningChain.GetSpecificChild(0).transform;
        Transform endPos = lightningChain.GetSpecificChild(1).transform;

        startPos.position = m_SpiritHead.position;
        startPos.SetParent(m_SpiritHead);

        // The end is not parented, so this bolt stays fixed on the ground point.
        endPos.position = randVec;

        PlayPowerFX(m_TypedPowerData.m_ElectrocuteBurstFX,
                    randVec,
                    Vector3.zero,
                    m_TypedPowerData.m_ZapDuration + m_TypedPowerData.m_ZapFadeoutDuration,
                    m_TypedPowerData.m_ZapDuration);
      }

      // Smoke on the zapped characters follows after m_DelayBeforeZapOutcome.
      StartCoroutine("DoZapOutcome");
    }
  }

  private List<CharacterController> GetValidTargets(Vector3 aOrigin, float aRadius)
  {
    // Knight casters target enemies; any other caster targets the knight and allies.
    if (m_PowerCaster.IsKnight())
      return CombatEnemyUtil.FindEnemiesInRange(aOrigin,
                                                aRadius);
    else
      return CombatEnemyUtil.FindKnightAndAlliesInRange(aOrigin,
                                                        aRadius);
  }

  private IEnumerator DoZapOutcome()
  {
    yield return new WaitForSeconds(m_TypedPowerData.m_DelayBeforeZapOutcome);

    m_ZappedOpponents.uForEach(aCharacter =>
    {
      PlayingFX smoke = PlayPowerFX(m_TypedPowerData.m_SmokeFX,
                                    aCharacter.VisualReference.OverheadTransform.position,
                                    Vector3.zero,
                                    m_TypedPowerData.m_ZapOutcomeDuration + m_TypedPowerData.m_ZapOutcomeFadeoutDuration,
                                    m_TypedPowerData.m_ZapOutcomeDuration);

      // Parenting keeps the smoke above the character's head as it moves.
      smoke.transform.SetParent(aCharacter.VisualReference.OverheadTransform);
    });

    m_ZappedOpponents.Clear();
  }

  private IEnumerator Fadeout()
  {
    // The fade-out begins m_SpiritFadeoutDuration before the end. With a duration of 10 and a fade
    // of 2, it starts at 8 s and the loop sound fades over those same 2 s.
    yield return new WaitForSeconds(GetDuration() - m_TypedPowerData.m_SpiritFadeoutDuration);

    // If the duration minus the fade is under one second, the spirit does not exist yet and the
    // animator is still null.
    if (m_SpiritAnimator != null)
    {
      m_SpiritAnimator.SetTrigger(m_TypedPowerData.m_SpiritTriggerDisappear);
    }
    if (m_LoopSFX != null)
    {
      m_LoopSFX.FadeOut(m_TypedPowerData.m_SpiritFadeoutDuration);
    }

    // The portal effect is played a second time at the same point as the spirit leaves.
    PlayPowerFX(m_TypedPowerData.m_PortalFX,
                m_SpawnPoint,
                Vector3.zero,
                GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                GetDuration());
  }

  protected override void ManagePowerDone(bool a_IsPowerCanceled)
  {
    // This also stops any pending smoke step, so the zapped list is cleared below instead.
    StopAllCoroutines();

    if (m_CombatCam != null)
      m_CombatCam.StopCamShake();

    if (m_SpiritEventProxy != null)
      m_SpiritEventProxy.OnAnimationEvent -= OnSpiritAttack;

    if (m_LoopSFX != null)
    {
      m_LoopSFX.Stop();
      m_LoopSFX = null;
    }

    if (m_ZappedOpponents != null)
      m_ZappedOpponents.Clear();
  }
  #endregion
}
