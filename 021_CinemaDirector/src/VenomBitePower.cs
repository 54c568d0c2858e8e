/*
 * Runs a timed power that, once the cast calls back, attaches an activation effect to the caster
 * and then keeps dropping venom balls until the power ends. Cast stores the typed data and hands
 * UnleashPower to the caster as the callback. UnleashPower starts the LauchBombs loop, which waits
 * m_PoisonBombFrequency seconds, picks a target (a random enemy, otherwise a random point near the
 * caster), spawns a ball effect and initializes its VenomBall with explosion and poison hit data.
 * ManagePowerDone ends poison and move-speed effects on living enemies and stops the loop. Every
 * later step reads m_TypedPowerData, so Cast must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class VenomBitePower : Power 
{
  /////////////////////////////////////////////////////////
  //  VARIABLES
  /////////////////////////////////////////////////////////
  #region Variables
  VenomBitePowerData m_TypedPowerData;

  PlayingFX m_Activate;

  Vector3 m_RandomPos;
  #endregion
  
  /////////////////////////////////////////////////////////
  //  PUBLIC METHODS
  /////////////////////////////////////////////////////////
  #region Public Methods
  public override void Cast()
  {
    // The "as" cast yields null if SpecificData is another type, and every later access through
    // this field would then throw.
    m_TypedPowerData = mPowerData.SpecificData as VenomBitePowerData;

    // UnleashPower is passed as the callback argument, and nothing else in this class calls it.
    mCaster.CastPower(mPowerData.PowerID,
                      UnleashPower,
                     null);
  }

  public override void UnleashPower()
  {
    // Init power
    base.UnleashPower();

    // Activation FX
    m_Activate = PlayPowerFX(m_TypedPowerData.m_FX_Activate,
                             mCaster.transform.position,
                             Vector3.zero,
                             GetDuration() + m_TypedPowerData.m_WaitingTimeFadeParticules,
                             GetDuration());
    // Parenting makes the activation effect follow the caster; its lifetime is the power duration
    // plus the particle fade time.
    m_Activate.transform.SetParent(mCaster.transform);

    StartCoroutine(LauchBombs());
  }

  private IEnumerator LauchBombs()
  {
    // The loop never exits by itself; only StopAllCoroutines in ManagePowerDone ends it.
    while (true)
    {
      // Countdown by frame time. With the default 0.5 s at about 60 fps (0.0167 s frames), roughly
      // 30 frames pass; overshoot is discarded, so a gap is never shorter than the frequency.
      float timeLeft = m_TypedPowerData.m_PoisonBombFrequency;
      while (timeLeft > 0.0f)
      {
        timeLeft -= Time.deltaTime;
        yield return null;
      }
      
      timeLeft = 0.0f;
      // The random point is always computed but only used when no enemy is found.
      m_RandomPos = CombatEnemyUtil.GetRandomPositionAround(mCaster.transform,
                                                            m_TypedPowerData.m_HitZoneRadius,
                                                            0.0f,// For minimum range add really small number > 0
                                                            0.7f // For instantiating on the ground increment the value between 0 - 1
                                                            );

      // Find enemies
      CharacterController enemy = CombatEnemyUtil.GetRandomEnemy(null);

      Vector3 bombSpawnPosition = mCaster.transform.position;
      if (enemy != null)
      {
        bombSpawnPosition = enemy.transform.position;
      }
      else
      {
        bombSpawnPosition = m_RandomPos;
      }

      // The ball always spawns at the fixed configured height above the chosen ground point.
      bombSpawnPosition.y = m_TypedPowerData.m_VenomBallHeight;
      PlayingFX venomBombFX = PlayPowerFX(m_TypedPowerData.m_FX_VenomBall,
                                       bombSpawnPosition,
                                      Vector3.forward,
                                       10.0f,
                                       -1.0f);

      // The ball's collider is used to clamp its position into the arena, so a point near or past
      // an arena edge is pulled inside.
      bombSpawnPosition = CombatManager.Instance.GetClosestPositionInArenaForObject(venomBombFX.GetComponent<Collider>(), bombSpawnPosition, 0);
      venomBombFX.transform.position = bombSpawnPosition;

      // Pack ball explosion hit data
      HitData venomBallExplosion = new HitData(m_TypedPowerData.m_VenomBallExplosionFlatBaseDamage,
                                                mCaster,
                                                mPowerData.m_PowerElement);
      venomBallExplosion.PowerColor = mPowerData.PowerColor;
      venomBallExplosion.AttackPowerPercent = m_TypedPowerData.m_VenomBallExplosionAttackPowerPercent;
      venomBallExplosion.HitSoundName = "VenomBiteExplosion_SFX";
      venomBallExplosion.HitStrength = EHitStrength.MEDIUM;
      // This sound plays once for every bomb dropped.
      GameAudioManager.Instance.Play2DSound("Power_VenomBiteKnight");

      // Pack ball poison hit data
      HitData venomBallPoisonDamage = new HitData(m_TypedPowerData.m_PoisonDotBaseDamage,
                                                  mCaster,
                                                  mPowerData.m_PowerElement);
      venomBallPoisonDamage.PowerColor = mPowerData.PowerColor;
      venomBallPoisonDamage.AttackPowerPercent = m_TypedPowerData.m_PoisonAttackPowerPercent;
      
      // Init component
      VenomBall venomBall = venomBombFX.GetComponent<VenomBall>();
      // This writes into the shared VenomBallData before Init, so the ball's slow effect carries
      // this power's element.
      m_TypedPowerData.m_VenomBallData.m_ChangeMoveSpeedEffectData.m_PowerElement = mPowerData.m_PowerElement;
      venomBall.Init(m_TypedPowerData.m_VenomBallData,
                     venomBallExplosion,
                     venomBallPoisonDamage,
                     mCaster,
                     string.Empty);
      

      // The extra frame here adds one frame to each interval before the countdown restarts.
      yield return null;
    }
  }

  /// <summary>
  /// Effects are ended on every alive enemy, including ones this power never hit.
  /// </summary>
  protected override void ManagePowerDone(bool a_IsPowerCanceled)
  {
    // Reset poison and change speed
    List<CharacterController> enemyList = CombatEnemyUtil.GetAliveEnemyList();
    for (int i = 0; i < enemyList.Count; ++i)
    {
      CharacterController enemy = enemyList[i];

      PoisonEffect poisonEffect = enemy.GetComponent<PoisonEffect>();
      ChangeMoveSpeedEffect changeMoveSpeed = enemy.GetComponent<ChangeMoveSpeedEffect>();
        
      // Already have effect
      if (poisonEffect != null)
      {
        poisonEffect.EndEffect();
      }

      if (changeMoveSpeed != null)
      {
        changeMoveSpeed.EndEffect();
      }
    }

    // Reset coroutines
    StopAllCoroutines();
  }

  #endregion
}
