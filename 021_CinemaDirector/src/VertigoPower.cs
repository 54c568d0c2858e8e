using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

/// <summary>
/// Opens a black hole near the closest enemy, pulls and shrinks non-boss enemies in range, then
/// drops them from the sky and hits each one when it lands.
/// </summary>
public class VertigoPower : Power
{
  /////////////////////////////////////////////////////////
  //  CONSTANTS
  /////////////////////////////////////////////////////////
  #region constants
  private const string APPEAR_SFX = "Vertigo_Appear";
  /// <summary>
  /// Sound names must match audio asset names, spelling included.
  /// </summary>
  private const string DISSAPEAR_SFX = "Vertigo_Dissapear";
  private const string FALL_SFX = "Vertigo_Fall";
  private const string IMPACT_SFX = "Vertigo_Impact";
  private const string WHISTLE_SFX = "Vertigo_Whistle";

  // Get when power will actually done
  private const float CANCEL_DELAY = 0.5f;
  
  /// <summary>
  /// Forwarded to GetSpawnPositionForClosestEnemy for spawning the black hole.
  /// </summary>
  private const float BLACK_HOLE_PADDING = 3f;
  private const float BLACK_HOLE_SPAWN_DIST = 3f;
  /// <summary>
  /// A fixed FX lifetime, so with m_BlackHoleDuration above 5 the visual ends before the pull does.
  /// </summary>
  private const float BLACK_HOLE_LIFETIME = 5f;

  // For getting enemies in range
  private const float REFRESH_DELAY = 0.25f;
  private const float IMPACT_LIFETIME = 2.0f;
  private const float SHADOW_LIFETIME = 1.0f;

  /// <summary>
  /// Same ID for applying and releasing the pull, so release only removes this power's crowd
  /// control.
  /// </summary>
  private const string CC_ID = "VertigoPull";
  #endregion

  /////////////////////////////////////////////////////////
  //  VARIABLES
  /////////////////////////////////////////////////////////
  #region variables
  // Data from asset
  private VertigoData m_PowerData;

  // Black hole
  private PlayingFX m_BlackHoleFX;

  // Shrink data
  private ShrinkEffectData m_ShrinkEffectData;

  // Hit
  private HitData m_HitData; 
  
  // Wait delay
  private WaitForSeconds m_RefreshDelay;
  /// <summary>
  /// Replaced wholesale every REFRESH_DELAY while the pull runs, so it holds only enemies inside
  /// the range at the last refresh.
  /// </summary>
  private List<CharacterController> m_Enemies;
  #endregion
  
  #region Public Methods

  public override void Cast()
  {
    //Get power data and fx
    m_PowerData = mPowerData.SpecificData as VertigoData;

    mCaster.CastPower(mPowerData.PowerID,
                      UnleashPower,
                      null);

  }

  public override void UnleashPower()
  {
    // Init power
    base.UnleashPower();

    // Freq for checking whats in black hole
    m_RefreshDelay = new WaitForSeconds(REFRESH_DELAY);

    // List of enemies to pull in black hole
    m_Enemies = new List<CharacterController>();

    // Hit data
    m_HitData = new HitData(m_PowerData.m_FlatDamage, mCaster, mPowerData.m_PowerElement);
    m_HitData.PowerColor = mPowerData.PowerColor;
    m_HitData.AttackPowerPercent = m_PowerData.m_AttackPower;

    // Pack data for black hole
    m_ShrinkEffectData = new ShrinkEffectData();
    m_ShrinkEffectData.m_Duration = m_PowerData.m_BlackHoleDuration;
    m_ShrinkEffectData.m_Caster = mCaster;
    m_ShrinkEffectData.m_PowerColor = mPowerData.PowerColor;
    m_ShrinkEffectData.m_PowerElement = mPowerData.m_PowerElement;
    m_ShrinkEffectData.m_ScaleMultiplier = m_PowerData.m_ShrinkMultiplier;
    m_ShrinkEffectData.m_ScaleSpeed = m_PowerData.m_ShrinkSpeed;
    m_ShrinkEffectData.m_WantInstantGrow = true;
    m_ShrinkEffectData.m_StatusClass = typeof(ShrinkEffect);
    
    // Appear
    GameAudioManager.Instance.Play2DSound(APPEAR_SFX);

    // Spawn it on enemies
    m_BlackHoleFX = PlayPowerFX(m_PowerData.m_BlackHoleFX,
                                GetSpawnPositionForClosestEnemy(BLACK_HOLE_PADDING, BLACK_HOLE_SPAWN_DIST),
                                Vector3.zero,
                                BLACK_HOLE_LIFETIME);

    // Get enemies alive and in range
    StartCoroutine("GetTargets");

    // Continuously pull enemies in range
    StartCoroutine("GetEnemiesInBlackHole");
  }

  /// <summary>
  /// Pull loop, then fall, then ground check; GetTargets must stop before the fall so m_Enemies
  /// keeps the set that gets dropped.
  /// </summary>
  private IEnumerator GetEnemiesInBlackHole()
  {
    // Start time duration
    float time = m_PowerData.m_BlackHoleDuration;
    // Uses >= 0, so it runs one extra frame once time reaches exactly 0.
    while (time >= 0f)
    {
      // Dec time
      time -= Time.deltaTime;

      // Pull and shrink them every frame
      PullAndShrinkEnemies();
      
      yield return null;
    }

    // Black hole is done
    // Stop getting targets
    StopCoroutine("GetTargets");

    // Make saved enemies fall to ground
    MakeEnemiesFall();
    // One frame passes before ground checks so enemies have moved off the ground after being
    // teleported up.
    yield return null;

    StartCoroutine("CheckForGround");
  }

  private IEnumerator GetTargets()
  {
    // Continuously look for targets
    while(true)
    {
      GetEnemiesInRange();
      yield return m_RefreshDelay;
    }
  }

  /// <summary>
  /// Hits each enemy once on landing and removes it; the power is forced done once the list is
  /// empty.
  /// </summary>
  private IEnumerator CheckForGround()
  {
    Vector3 spawnPos = Vector3.zero;

    // Continuously check if enemies has hit ground then remove them from list
    while (true)
    {
      // Check if they've hit ground
      for (int i = 0; i < m_Enemies.Count; ++i)
      {
        CharacterController enemy = m_Enemies[i];
        if (enemy != null)
        {
          // Enemies never pulled up can count as grounded at once and are hit at their spot.
          if (enemy.IsGrounded(false) == true)
          {
            // Spawn FX at the limit
            spawnPos = enemy.transform.position;
            spawnPos.y = 0.2f;
            PlayPowerFX(m_PowerData.m_ImpactFX,
                        spawnPos,
                        Vector3.zero,
                        IMPACT_LIFETIME);

            // Once target hits ground play impact and hit it
            enemy.ReceiveHit(m_HitData);
            // Removing while looping forward skips the next element that frame; it is caught on a
            // later frame.
            m_Enemies.Remove(enemy);
          }
        }
      }

      // If all enemies in list are dead get out of coroutine and finish the power
      // Add some delay
      if (m_Enemies.Count <= 0)
      {
        // With an empty list this fires right away, giving a half-second pause before ending.
        yield return new WaitForSeconds(CANCEL_DELAY);
        PowerActivationManager.Instance.ForcePowerDone(mPowerData.PowerID);
      }
      
      yield return null;
    }
  }

  /// <summary>
  /// Teleports each affected enemy above a random point and pushes it down; CC-immune enemies stay
  /// in the list but are not moved.
  /// </summary>
  private void MakeEnemiesFall()
  {
    Vector3 randomPos = Vector3.zero;

    for (int i = 0; i < m_Enemies.Count; ++i)
    {
      CharacterController enemy = m_Enemies[i];
      if (enemy != null && enemy.IsImmuneToCrowdControl == false)
      {
        // Turned off so falling enemies pass through each other and the knight; ManagePowerDone
        // turns it back on.
        Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, true);
        Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.KNIGHT, true);


        // End shrink
        ShrinkEffect shrinkEffect = enemy.GetComponent<ShrinkEffect>();
        if (shrinkEffect != null)
        {
          shrinkEffect.EndEffect();
        }

        // Play disapear and fall SFX
        GameAudioManager.Instance.Play3DSound(DISSAPEAR_SFX, enemy.transform.position);
        GameAudioManager.Instance.Play3DSound(WHISTLE_SFX, enemy.transform.position);

        // Pull them up in the air outside of screen
        // Get random pos
        randomPos = GetRandomPositionAroundCenter(m_PowerData.m_RandomFallRadius, 0f, enemy.Collider, m_PowerData.m_FallingHeight);
        enemy.transform.position = randomPos;
        
        // Shadow goes on the ground under the landing point, not at the airborne position.
        randomPos.y = 0;// ground level for shadow
        // Play FX here
        PlayPowerFX(m_PowerData.m_TrailFX,
                    enemy.transform.position,
                    Vector3.zero,
                    1.0f).SetParent(enemy.transform);
        

        PlayPowerFX(m_PowerData.m_ShadowFX,
                    randomPos,
                    Vector3.zero,
                    SHADOW_LIFETIME);
        

        // Pull them down fast
        Rigidbody enemyRB = enemy.GetComponent<Rigidbody>();
        // Throws if the enemy has no Rigidbody.
        enemyRB.AddForce(Vector3.down * m_PowerData.m_KnockDownForce,
                         ForceMode.Impulse);
      }
    }
  }
  
  private void GetEnemiesInRange()
  {
    // Bosses are excluded, so they are never pulled or dropped.
    m_Enemies = CombatEnemyUtil.GetEnemiesInRangeExceptBoss(m_BlackHoleFX.transform.position, m_PowerData.m_BlackHoleRange);
  }

  private void PullAndShrinkEnemies()
  {
    for (int i = 0; i < m_Enemies.Count; ++i)
    {
      CharacterController enemy = m_Enemies[i];
      if (enemy != null)
      {
        // Runs every frame; the body only runs when crowd control is accepted, and its FX and
        // sound are played each time that happens.
        if (enemy.GetCrowdControlled(new CrowdControlledInfo(CC_ID, typeof(PullEnemyBehavior), ECrowdControlPriority.STUNNED, mPowerData.PowerColor, null, m_BlackHoleFX.transform, m_PowerData.m_BlackHoleDuration)))
        {
          // Play fall SFX
          GameAudioManager.Instance.Play3DSound(FALL_SFX, enemy.transform.position);

          // Distortion (Shader)
          PlayingFX distortionFX = PlayPowerFX(m_PowerData.m_DistortionFX,
                                                    enemy.transform.position,
                                                    Vector3.zero,
                                                    m_PowerData.m_BlackHoleDuration);
          distortionFX.SetParent(enemy.transform);
          // Ties the distortion's scale to the enemy so it shrinks with it.
          distortionFX.GetComponent<FXReference>().m_ParentScale = enemy.transform;

          // Shrink
          // Dont shrink if he's already shrinked
          if (enemy.GetComponent<ShrinkEffect>() != null)
            continue;

          ShrinkEffect shrinkEffect = enemy.AddStatusEffect<ShrinkEffect>(mPowerData.PowerColor, false);
          if (shrinkEffect != null)
          {
            m_ShrinkEffectData.m_Target = enemy;
            shrinkEffect.Init(m_ShrinkEffectData);
          }
        }
      }
    }
  }

  /// <summary>
  /// Cleanup for normal end or cancel: releases this power's pull, ends shrink on every targetable
  /// enemy, and restores layer collisions.
  /// </summary>
  protected override void ManagePowerDone(bool a_IsPowerCanceled)
  {
    // Stop every coroutine
    StopAllCoroutines();

    // Get every targetable enemy
    // Get every one hit by power
    List<CharacterController> listofEnemies = CombatEnemyUtil.GetTargetableEnemyList();
    for (int i = 0; i < listofEnemies.Count; ++i)
    {
      // Get enemy
      CharacterController enemy = listofEnemies[i];

      // Safety check
      if (enemy != null)
      {
        // Stop pull
        if (enemy.IsCrowdControlled(CC_ID))
        {
          enemy.ReleaseCrowdControl(CC_ID);
        }

        // End shrink
        ShrinkEffect shrinkEffect = enemy.GetComponent<ShrinkEffect>();
        if (shrinkEffect != null)
        {
          shrinkEffect.EndEffect();
        }
      }
    }

    // Must run even when cancelled mid-fall, or enemies keep ignoring each other and the knight.
    Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, false);
    Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.KNIGHT, false);
  }
  #endregion
}
