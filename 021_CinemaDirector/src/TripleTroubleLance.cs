/*
 * Controls the TripleTrouble weapon. After a spawn-in wait it patrols around the arena centre and,
 * at set intervals, picks a random enemy. It flies to that enemy, plays a three-hit attack whose
 * animation events deal area damage, then flies back to patrol. Init stores the data, builds the
 * hit data, subscribes to animation events and starts both the state machine and the end-of-life
 * timer. Update and FixedUpdate drive the state machine only while m_IsActive is true. Kill clears
 * that flag, unsubscribes from the events and fades the effect out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BelmeZa;

public class TripleTroubleLance : UnityBehaviour
{
  #region Private properties

  private enum EWeaponState
  {
    PATROL,
    ATTACK
  }

  #endregion

  #region Types

  [Header("Components")]
  public Animator m_Animator;
  public Transform m_Angler;
  public EventProxy m_EventProxy;

  #endregion

  #region Fields

  private const string HIT_ONE = "HitOneCoin";
  private const string HIT_TWO = "HitTwoCoin";
  private const string HIT_TRI = "HitThreeCoin";
  private const string HIT_SFX = "TripleTrouble_Hit_SFX";

  private const string ATT_TRIGGER = "to_attack";
  private const string OUT_TRIGGER = "to_out";

  /// <summary>
  /// Distance limits passed to GetRandomPositionAroundPosition when choosing patrol destinations
  /// around the arena centre.
  /// </summary>
  private const float MAX_RUN_SPACE = 7f;
  private const float MIN_RUN_SPACE = 3.5f;
  private const float ANGLE_EPSILON = 3.0f;

  /// <summary>
  /// Also used by Update as the interval, in seconds, between new patrol destinations.
  /// </summary>
  private const float FX_DURATION = 1.5f;
  private const float FLOOR_HEIGHT_OFFSET = 0.7f;
  private const float END_BASE_DELAY = 0.75f;

  /// <summary>
  /// These coroutines are started by name so that StopCoroutine with the same string can stop them
  /// from the state callbacks.
  /// </summary>
  private const string ATTACK_ID = "GoAndAttack";
  private const string SEARCH_FOR_ENEMIES_ID = "SearchForTarget";
  private const string END_ID = "WaitToKillWeapon";

  private WaitForSeconds m_EnterAnimDuration = null;
  private HitData m_HitData = null;

  /// <summary>
  /// Vector3.zero means "no target": OnUpdatePatrol only starts an attack while this is zero, and
  /// OnExitAttack resets it.
  /// </summary>
  private Vector3 m_CurrentTargetVec = Vector3.zero;
  private StateMachineGame m_SM = null;
  private TripleTroubleData m_Data = null;

  private CharacterController m_TargetEnemy = null;
  private float m_AttackTimer = 0.0f;
  private float m_DestinationTimer = 0.0f;

  private bool m_IsActive = false;
  private bool m_IsAttacking = false;
  private bool m_HasReachedTarget = false;
  private bool m_CanStillAttack = false;
  private bool m_HasFinishedHitting = false;

  private Vector3 m_Destination = Vector3.zero;
  private Vector3 m_ArenaCenter = Vector3.zero;

  #endregion

  #region Init

  public void Init( TripleTroubleData aData, KnightController aCaster, Vector3 aArenaCenter)
  {
    this.transform.position = aCaster.Position;

    this.m_DestinationTimer = 0.0f;
    this.m_Destination = CombatEnemyUtil.GetRandomPositionAroundPosition(aArenaCenter, MAX_RUN_SPACE, MIN_RUN_SPACE, 0);

    this.m_Data = aData;
    this.m_ArenaCenter = aArenaCenter;
    this.m_Animator.speed = this.m_Data.m_AnimationSpeed;

    this.m_EventProxy.OnAnimationEvent += OnEventCalled;

    InitTimingsAndData( aCaster );

    InitStateMachine();

    // The lifetime countdown starts here and runs regardless of the weapon's state.
    StartCoroutine(END_ID);
  }

  /// <summary>
  /// Each of the three hit events deals a full area hit at the current target position. Only the
  /// third one sets m_HasFinishedHitting, which lets GoAndAttack continue.
  /// </summary>
  private void OnEventCalled(string aEventID)
  {
    if (aEventID == HIT_ONE)
    {
      MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, m_CurrentTargetVec);
      AttackAllEnemiesWithinRange(m_CurrentTargetVec);
    }
    if (aEventID == HIT_TWO)
    {
      MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, m_CurrentTargetVec);
      AttackAllEnemiesWithinRange(m_CurrentTargetVec);
    }
    if (aEventID == HIT_TRI)
    {
      MonoSingleton<GameAudioManager>.Instance.Play3DSound(HIT_SFX, m_CurrentTargetVec);
      AttackAllEnemiesWithinRange(m_CurrentTargetVec);
      this.m_HasFinishedHitting = true;
    }
  }

  private void InitStateMachine()
  {
    m_SM = new StateMachineGame();

    m_IsActive = true;
    m_IsAttacking = false;
    m_HasReachedTarget = false;

    m_SM.AddState( EWeaponState.PATROL, StateMachineGame.TypeActionState.OnEnter, OnEnterPatrol );
    m_SM.AddState( EWeaponState.PATROL, StateMachineGame.TypeActionState.FixedUpdate, OnUpdatePatrol );
    m_SM.AddState( EWeaponState.PATROL, StateMachineGame.TypeActionState.OnExit, OnExitPatrol );

    m_SM.AddState( EWeaponState.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack );
    m_SM.AddState( EWeaponState.ATTACK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateAttack );
    m_SM.AddState( EWeaponState.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack );

    // The patrol state is entered only after the m_SpawnInTiming wait.
    StartCoroutine( "EnterPatrolAfterAnim" );
  }
  #endregion

  #region Update
  private void Update()
  {
    if ( !m_IsActive ) return;
    m_SM.SMUpdate();

    m_DestinationTimer += Time.deltaTime;

    // The patrol destination is re-rolled every 1.5 seconds in either state, so GoAndAttack's
    // return trip may chase a destination that keeps moving.
    if (m_DestinationTimer >= FX_DURATION)
    {
      m_DestinationTimer = 0f;
      this.m_Destination = CombatEnemyUtil.GetRandomPositionAroundPosition(m_ArenaCenter, MAX_RUN_SPACE, MIN_RUN_SPACE, 0f);
    }
  }

  private void FixedUpdate()
  {
    if ( !m_IsActive ) return;
    // Both states register their per-step callbacks for FixedUpdate, where Unity's Time.deltaTime
    // returns the fixed time step.
    m_SM.SMFixedUpdate();
  }

  private void OnUpdateAttack()
  {
    // Tracks the target while it is alive; if it dies, the last known position is kept.
    if( m_TargetEnemy && !m_TargetEnemy.IsDead() )
    {
      m_CurrentTargetVec = m_TargetEnemy.Position;
    }
    if ( m_HasReachedTarget )
    {
      // Once the weapon has arrived, it stays m_WeaponPivotOffsetCompensation away from the
      // target, faces it, and orbits it around the vertical axis at m_WeaponOrbitSpeed degrees per
      // second; a speed of 90 makes a quarter turn each second.
      this.transform.position = FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset )
        + ( FunctionUtil.uSetY( this.transform.position, -m_Data.m_WeaponHeightOffset ) - FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset ) ).normalized * m_Data.m_WeaponPivotOffsetCompensation;
      this.transform.forward = FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset ) - FunctionUtil.uSetY( this.transform.position, -m_Data.m_WeaponHeightOffset );
      this.transform.RotateAround( FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset ), new Vector3(0,1,0), m_Data.m_WeaponOrbitSpeed * Time.deltaTime );
    }
  }

  private void OnUpdatePatrol()
  {
    this.transform.position = Vector3.MoveTowards( this.transform.position, m_Destination, m_Data.m_FollowKnightSpeed * Time.deltaTime );

    this.m_AttackTimer -= Time.deltaTime;
    // An attack starts only if attacks are still allowed, the interval set in OnEnterPatrol has
    // run out, and no attack or target is pending. If no enemy is found, the check repeats every
    // step because the timer stays at or below zero.
    if( this.m_CanStillAttack && this.m_AttackTimer <= 0.0f && !m_IsAttacking 
      && m_CurrentTargetVec == Vector3.zero )
    {
      this.m_TargetEnemy = CombatEnemyUtil.GetRandomEnemy( null );
      if ( this.m_TargetEnemy )
      {
        this.m_CurrentTargetVec = this.m_TargetEnemy.Position;
        m_SM.SetState( EWeaponState.ATTACK );
      }
    }
  }
  #endregion

  #region SM Enter/Exit methods
  private void InitTimingsAndData(KnightController aCaster)
  {
    // Cached so that EnterPatrolAfterAnim can yield it without allocating a new object.
    m_EnterAnimDuration = new WaitForSeconds( m_Data.m_SpawnInTiming );
    this.m_CanStillAttack = true;
    this.m_HitData = new HitData( this.m_Data.m_FlatDamage, aCaster, m_Data.GenericData.m_PowerElement );
    this.m_HitData.AttackPowerPercent = this.m_Data.m_APPercent;
    this.m_HitData.PowerColor = this.m_Data.GenericData.PowerColor;
  }

  private IEnumerator EnterPatrolAfterAnim()
  {
    yield return m_EnterAnimDuration;
    m_SM.SetState( EWeaponState.PATROL );
  }

  private void OnExitAttack()
  {
    this.transform.up = Vector3.zero;
    this.m_IsAttacking = false;
    this.m_CurrentTargetVec = Vector3.zero;
  }

  private void OnEnterAttack()
  {
    this.m_IsAttacking = true;
    // Entering ATTACK stops the search coroutine and starts the approach; OnEnterPatrol stops the
    // approach again.
    StopCoroutine( SEARCH_FOR_ENEMIES_ID );
    StartCoroutine(ATTACK_ID);
  }

  private void OnExitPatrol()
  {
  }

  private void OnEnterPatrol()
  {
    StopCoroutine( ATTACK_ID );
    // Restarts the wait before the next attack each time patrol is entered.
    this.m_AttackTimer = m_Data.m_AttackInterval;
  }

  private void AttackAllEnemiesWithinRange( Vector3 aTargetPos )
  {
    MonoSingleton<GameAudioManager>.Instance.Play3DSound( HIT_SFX, aTargetPos );

    MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_ImpactSparksFX, aTargetPos,
        aTargetPos - transform.position, FX_DURATION, "Power", -1f, false, false ).transform.localScale = Vector3.one * m_Data.m_ImpactSizeModifier;

    // The slash effect is placed ANGLE_EPSILON units behind the angler, along the angler-to-target
    // direction at floor height, and points toward the target.
    MonoSingleton<FXManager>.Instance.PlayFX( m_Data.m_SlashFX, FunctionUtil.uSetY( m_Angler.position, FLOOR_HEIGHT_OFFSET ) -
      ( FunctionUtil.uSetY( aTargetPos, FLOOR_HEIGHT_OFFSET ) - FunctionUtil.uSetY( m_Angler.position, FLOOR_HEIGHT_OFFSET ) ).normalized
        * ANGLE_EPSILON, FunctionUtil.uSetY( aTargetPos, FLOOR_HEIGHT_OFFSET ) - FunctionUtil.uSetY( m_Angler.position, FLOOR_HEIGHT_OFFSET ), FX_DURATION, "Power", -1f, false, false );

    // Every enemy within m_MaxAOEHitRange gets the same HitData, so one attack with three hit
    // events can strike an enemy three times.
    List<CharacterController> enemiesInRange = CombatEnemyUtil.GetEnemiesInRange( aTargetPos, m_Data.m_MaxAOEHitRange, null, (int)LayerMaskConstants.ENEMY );
    for ( int i = 0; i < enemiesInRange.Count; i++ )
    {
      enemiesInRange[i].ReceiveHit( m_HitData );
    }
  }
  #endregion

  #region Coroutines

  private IEnumerator GoAndAttack()
  {
    m_HasFinishedHitting = false;
    // The approach ends within m_WeaponPivotOffsetCompensation of the target, which is the same
    // distance OnUpdateAttack then keeps while orbiting.
    float distanceToTarget = Vector3.Distance( this.transform.position, m_CurrentTargetVec );
    while ( distanceToTarget > m_Data.m_WeaponPivotOffsetCompensation )
    {
      this.transform.position = Vector3.MoveTowards( this.transform.position, FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset ), m_Data.m_MoveToSpeed * Time.deltaTime );
      distanceToTarget = Vector3.Distance( this.transform.position, FunctionUtil.uSetY( m_CurrentTargetVec, -m_Data.m_WeaponHeightOffset ) );
      yield return null;
    }

    this.m_HasReachedTarget = true;
    this.m_Animator.SetTrigger(ATT_TRIGGER);
    // Waits for the third hit event; until it arrives, the coroutine does not continue.
    while ( !m_HasFinishedHitting)
    {
      yield return null;
    }
    m_HasReachedTarget = false;
    
    yield return null;
    
    distanceToTarget = Vector3.SqrMagnitude(this.transform.position - this.m_Destination);
    this.transform.rotation = Quaternion.identity;

    // MoveTowards lands exactly on its goal, so the loop can test for zero distance.
    while( distanceToTarget > 0.0f )
    {
      this.transform.position = Vector3.MoveTowards( this.transform.position, this.m_Destination, m_Data.m_MoveToSpeed * Time.deltaTime );
      distanceToTarget = Vector3.SqrMagnitude( this.transform.position - this.m_Destination );
      yield return null;
    }

    // Once WaitToKillWeapon has cleared m_CanStillAttack, the weapon stays in ATTACK instead of
    // returning to patrol.
    if( m_CanStillAttack )
    {
      m_SM.SetState( EWeaponState.PATROL );
    }
  }

  private IEnumerator WaitToKillWeapon()
  {
    // Ends early enough to leave room for the out animation plus END_BASE_DELAY; e.g. a Duration
    // of 10 with a 1-second out animation waits 8.25 seconds.
    yield return new WaitForSeconds( m_Data.Duration - ( m_Data.m_OutAnimDuration + END_BASE_DELAY ) );
    this.m_Animator.ResetTrigger(ATT_TRIGGER);
    this.m_CanStillAttack = false;
    this.m_Animator.SetTrigger( OUT_TRIGGER );
    Kill(false);
  }

  public void Kill( bool isPowerCancelled )
  {
    // The m_IsActive check makes a second call do nothing, whether it comes from the timer or from
    // the power ending.
    if ( this.m_IsActive )
    {
      m_EventProxy.OnAnimationEvent -= OnEventCalled;
      this.m_IsActive = false;
      if ( m_SM != null )
      {
        m_SM = null;
      }
      this.m_IsAttacking = false;
      this.m_HasReachedTarget = false;
      this.m_HasFinishedHitting = false;
      this.m_CurrentTargetVec = Vector3.zero;


      var fx = GetComponent<PlayingFX>();
      if( fx && fx.gameObject.activeInHierarchy )
      {
        // A cancel has already put the FX back in its pool; a normal end waits for the out animation.
        fx.FadeAndAddToPool( isPowerCancelled ? 0.0f : m_Data.m_OutAnimDuration );
      }
    }
  }
  #endregion
}
