/*
 * Drives a vehicle boss through a state machine in which the vehicle idles, runs an attack chosen
 * by cooldown and priority from the current phase's list, and drives off screen and back in
 * between attacks. Update counts down per-attack cooldowns and picks a new attack whenever none is
 * queued, and OnUpdateIdle turns that queued attack into a state after a short wait. Each attack
 * state refills the shared m_AttackHitData, with an enraged bonus when set, and hands it to a
 * separate attack component on the same GameObject. On exit, each attack state resets its cooldown
 * and clears m_NextAttack so a new choice follows. Health thresholds, checked on hits and between
 * moves, advance the phase, and a phase can switch the vehicle into dragon mode with its own
 * animator flags. Raycasts against the arena-limit layer give entry and off-screen positions,
 * while SetWheelsMovementType keeps the wheel animation, the engine sound and the rigidbody
 * freezing in step.
 */
using System;
using UnityEngine;
using BelmeZa;
using System.Collections;

/// <summary>
/// Boss controller whose attacks are carried out by five components found on its own GameObject,
/// sequenced through states added to the inherited state machine.
/// </summary>
public class GeneralMagmarVehicle : BossController
{
    /// <summary>
    /// Attack components are assigned in the inspector or by SetupEnemy, which overwrites them with
    /// GetComponent results; CancelAttackForCutscene nulls them after stopping them.
    /// </summary>
    public GeneralMagmarVehicle_PointForward m_PointForwardFx;
    public GeneralMagmarVehicle_DriveBy m_DriveByAttack;
    public GeneralMagmarVehicle_DragonBreath m_DragonBreath;
    public GeneralMagmarVehicle_SweepSideways m_SweepSideways;
    public GeneralMagmarVehicle_SustainedFire m_SustainedFire;

    /// <summary>
    /// The combat zone center with z forced to -13. Left/right tests compare the vehicle's x
    /// against it, and GetClosestPosInZone casts its ray from it.
    /// </summary>
    private Vector3 m_TopCombatCenter;
    /// <summary>
    /// Unmodified combat zone center, used as the destination of GET_MIDDLE_SCREEN before the
    /// dragon breath.
    /// </summary>
    private Vector3 m_CombatCenter;
    private GeneralMagmarVehicleData m_Data;
    /// <summary>
    /// None means "no attack queued", so Update calls ChooseNextAttack on the next frame; every
    /// attack exit sets it back to None.
    /// </summary>
    private GeneralMagmarVehicleAttack m_NextAttack;
    /// <summary>
    /// One HitData shared by all attacks and by contact damage. Each attack's enter method resets
    /// it before passing it on, and CollisionStart overwrites its damage values in place.
    /// </summary>
    private HitData m_AttackHitData;
    protected GeneralMagmarVehicleVisualReference m_VisualReference;
    /// <summary>
    /// Starts at TURN_LEFT, the enum's zero value, so the first SetWheelsMovementType(IDLE) is not
    /// skipped by its "unchanged" check. CollisionStart deals contact damage only while this is not
    /// IDLE.
    /// </summary>
    private EWheelsMovementType m_CurrentWheelsMovementType;
    /// <summary>
    /// Added along the ray direction past an arena-limit hit, 10 units on x.
    /// </summary>
    private Vector3 OUT_OF_SCREEN_OFFSET = new Vector3(10.0f, 0.0f, 0);
    /// <summary>
    /// Used when no arena limit is hit; it is scaled by 6 in GetOppositeOutScreenPos and by 2 in
    /// GetClosestPosInZone.
    /// </summary>
    private Vector3 NO_RAY_OUT_OF_SCREEN_OFFSET = new Vector3(5.0f, 0.0f, 0);
    /// <summary>
    /// Seconds left per attack, indexed by casting an attack value to int. Update subtracts
    /// deltaTime with no floor, so ready entries go negative, and ChooseNextAttack treats any value
    /// &lt;= 0 as ready. ResetCooldown copies the first four entries of the data's attack list into
    /// it.
    /// </summary>
    private float[] m_Cooldown = new float[4];
    /// <summary>
    /// Rotation-finished flag shared by GET_MIDDLE_SCREEN and the closing turn of the dragon
    /// breath; each resets it before use.
    /// </summary>
    private bool m_MiddleTargetFound = false;
    /// <summary>
    /// Set by DestinationReachedSweepSidewaysEvent so OnUpdateSweepSideways stops calling
    /// MoveTowards.
    /// </summary>
    private bool m_SweepSidewaysReached = false;
    /// <summary>
    /// When true, every attack's enter method adds bonus damage of stat * m_EnragedMultiplier.
    /// </summary>
    private bool m_Enraged = false;
    /// <summary>
    /// Head fire effect created on entering a dragon phase and parented to the head; it is pooled
    /// again in CancelAttackForCutscene.
    /// </summary>
    private PlayingFX m_HeadFlame;
    /// <summary>
    /// The looping engine sound. It is swapped between the running and top-speed sounds, and
    /// cleared on KO and destroy.
    /// </summary>
    private AudioObject m_EngineSfx;

    private float m_DragonSearch_Delta;
    private float m_PointForwardWarmUp_Delta = 0.0f;
    /// <summary>
    /// True from StartCombat until the first idle wait ends or GetOppositeOutScreenPos runs. It
    /// stretches that first idle wait to 2.5 s and forces the first off-screen ray to point to +x.
    /// </summary>
    private bool m_InitialLoading = false;
    private float m_Idle_Delta = 0.0f;
    /// <summary>
    /// Drive-by warm-up timer; the vehicle starts rolling once it passes 1.5 s.
    /// </summary>
    private float m_DriveByDelay = 0.0f;
    private bool m_DriveByRolling = false;
    /// <summary>
    /// Ensures the death burn coroutine is started only once per KO.
    /// </summary>
    private bool m_DeathBurnStarted = false;

    /// <summary>
    /// Non-null while a Blink is running, which makes further Blink calls do nothing until it ends.
    /// </summary>
    private ColorModifier m_ColorModifier;
    /// <summary>
    /// Base PointForward stat, cached by SetStatsAndAttackHitData and reused every frame of the
    /// point-forward warm-up.
    /// </summary>
    private int m_PointFowardDamage;
    /// <summary>
    /// Shared movement and rotation target written by whichever state is active; MoveTowards and
    /// RotateTowardsPosition read it each frame.
    /// </summary>
    private Vector3 m_Destination;
    /// <summary>
    /// Which variant a ReadyAimFire attack resolved to; it goes back to None when PointForward
    /// exits or a sweep ends.
    /// </summary>
    private GeneralMagmarReadyAimFireAttack m_ReadyAimFireAttack = GeneralMagmarReadyAimFireAttack.None;

    /// <summary>
    /// State values start at 10 and count up by one. COUNT is used by OnUpdateIdle as a "no state"
    /// marker.
    /// </summary>
    public enum GENERAL_MAGMAR_VEHICLE_STATE
    {
        READYAIMFIRE = 10,
        POINTFORWARD,
        SWEEPSIDEWAYS,
        DRIVEBY,
        SUSTAINEDFIRE,
        DRAGONBREATH,

        ROTATE_BACK,

        GET_IN_SCREEN, 
        GET_OUT_SCREEN,
        GET_MIDDLE_SCREEN,
        DRAGONTRANSFORM,
        DRAGONIDLE,
        NORMALTRANSFORM,
        PHASECHANGE,
        COUNT
    }

    public enum EWheelsMovementType
    {
        TURN_LEFT,
        TURN_RIGHT,
        FORWARD,
        IDLE,
        EXHAUSTED
    }

    /// <summary>
    /// Animator bool parameter names. DRAGONBREATH_ANIMATION is also used as the stat name for the
    /// dragon breath damage.
    /// </summary>
    private const string DRAGONBREATH_ANIMATION = "DragonBreath";
    private const string DRAGONMODEIDLE_ANIMATION = "DragonMode_Idle";
    private const string IDLE_ANIMATION = "Idle";
    private const string SWEEPSIDEWAYS_LEFT_ANIMATION = "SweepSideways_Left";
    private const string SWEEPSIDEWAYS_RIGHT_ANIMATION = "SweepSideways_Right";
    private const string DRAGON_SWEEPSIDEWAYS_RIGHT_ANIMATION = "DragonSweepSideways_Right";
    private const string DRAGON_SWEEPSIDEWAYS_LEFT_ANIMATION = "DragonSweepSideways_Left";
    private const string WHEEL_RIGHT_ANIMATION = "TurnRight";
    private const string WHEEL_LEFT_ANIMATION = "TurnLeft";
    private const string DRAGON_WHEEL_LEFT_ANIMATION = "DragonTurnLeft";
    private const string DRAGON_WHEEL_RIGHT_ANIMATION = "DragonTurnRight";
    private const string MOVE_ANIMATION = "Move";
    private const string DRAGON_MOVE_ANIMATION = "DragonMove";
    /// <summary>
    /// A sound id passed to Play3DSound, not an animator parameter.
    /// </summary>
    private const string DEATH_ANIMATION_SFX = "GeneralMagmarVehicle_Death_SFX";

    /// <summary>
    /// Adds enter/update/exit handlers per state after the base states. PHASECHANGE has only an
    /// update handler, and ROTATE_BACK, DRAGONIDLE and NORMALTRANSFORM get no handlers here.
    /// </summary>
    protected override void InitStateMachine()
    {
        base.InitStateMachine();
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.READYAIMFIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterReadyAimFireAttack);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.READYAIMFIRE, StateMachineGame.TypeActionState.Update, OnEnterReadyAimFireAttack);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_OUT_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGetOutScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_OUT_SCREEN, StateMachineGame.TypeActionState.Update, OnUpdateGetOutScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_IN_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGetInScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_IN_SCREEN, StateMachineGame.TypeActionState.Update, OnUpdateGetInScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_MIDDLE_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGetMiddleScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.GET_MIDDLE_SCREEN, StateMachineGame.TypeActionState.Update, OnUpdateGetMiddleScreen);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD, StateMachineGame.TypeActionState.OnEnter, OnEnterPointForward);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD, StateMachineGame.TypeActionState.Update, OnUpdatePointForward);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD, StateMachineGame.TypeActionState.OnExit, OnExitPointForward);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SWEEPSIDEWAYS, StateMachineGame.TypeActionState.OnEnter, OnEnterSweepSideways);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SWEEPSIDEWAYS, StateMachineGame.TypeActionState.Update, OnUpdateSweepSideways);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SWEEPSIDEWAYS, StateMachineGame.TypeActionState.OnExit, OnExitSweepSideways);        
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY, StateMachineGame.TypeActionState.OnEnter, OnEnterDriveBy);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY, StateMachineGame.TypeActionState.Update, OnUpdateDriveBy);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY, StateMachineGame.TypeActionState.OnExit, OnExitDriveBy);    
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE, StateMachineGame.TypeActionState.OnEnter, OnEnterSustainedFire);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE, StateMachineGame.TypeActionState.Update, OnUpdateSustainedFire);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE, StateMachineGame.TypeActionState.OnExit, OnExitSustainedFire);    
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONTRANSFORM, StateMachineGame.TypeActionState.OnEnter, OnEnterDragonTransform);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONTRANSFORM, StateMachineGame.TypeActionState.Update, OnUpdateDragonTransform);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONBREATH, StateMachineGame.TypeActionState.OnEnter, OnEnterDragonBreath);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONBREATH, StateMachineGame.TypeActionState.Update, OnUpdateDragonBreath);
        mStateMachine.AddState(GENERAL_MAGMAR_VEHICLE_STATE.PHASECHANGE, StateMachineGame.TypeActionState.Update, OnUpdatePhaseChange);
    }

    #region Spawn/Start/Death
    /// <summary>
    /// Resets the fight: refills every cooldown so no attack is ready at once, clears the queued
    /// attack and marks the initial loading, which gives the first idle its longer 2.5 s wait.
    /// </summary>
    public override void StartCombat()
    {
        base.StartCombat();

        transform.position = FunctionUtil.uSetY(transform.position, 0);

        ResetCooldown();
        m_NextAttack = GeneralMagmarVehicleAttack.None;
        m_InitialLoading = true;
        GoIdle();
    }

    /// <summary>
    /// Caches components and data, targets the controlled knight, starts in phase 0 and the
    /// spawning state, hooks wall collisions and starts the engine loop. m_Data must be assigned
    /// before ResetCooldown reads it.
    /// </summary>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        m_PointForwardFx = GetComponent<GeneralMagmarVehicle_PointForward>();
        m_DriveByAttack = GetComponent<GeneralMagmarVehicle_DriveBy>();
        m_DragonBreath = GetComponent<GeneralMagmarVehicle_DragonBreath>();
        m_SweepSideways = GetComponent<GeneralMagmarVehicle_SweepSideways>();
        m_SustainedFire = GetComponent<GeneralMagmarVehicle_SustainedFire>();

        mAnimator = GetComponentInChildren<Animator>();
        m_VisualReference = GetComponent<GeneralMagmarVehicleVisualReference>();
        m_Data = GetEnemyData() as GeneralMagmarVehicleData;

        // The target must be the knight, because Update casts m_Target to KnightController to test
        // IsDead.
        SetTarget(MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetComponent<HitableObject>());
        m_CurrentPhase = 0;

        mStateMachine.SetState(ENEMY_STATE.SPAWNING);

        // Unhooked in OnEnterKO, so a dead vehicle no longer damages or knocks back on contact.
        m_VisualReference.m_WallsCollisionSampler.OnCollisionStart += CollisionStart;

        m_EngineSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound("GeneralMagmarVehicle_EngineRunning_SFX",
                                                                      transform.position,
                                                                      0.0f,
                                                                      500);

        ResetCooldown();
    }

    /// <summary>
    /// Captures the combat centers once spawning ends and turns off collisions between the vehicle
    /// and both camera side colliders. It also turns off collisions between the ENEMY and
    /// ARENA_LIMIT layers, so the vehicle can reach off-screen points placed beyond the arena
    /// limits. That layer setting is global and is restored in CancelAttackForCutscene.
    /// </summary>
    protected override void OnExitSpawning()
    {
        m_CombatCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        m_TopCombatCenter = m_CombatCenter;
        m_TopCombatCenter.z = -13.0f;

        Collider lCollider = GetComponent<BoxCollider> ();
        Physics.IgnoreCollision (MonoSingleton<CombatManager> .Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider> (), lCollider, true);
        Physics.IgnoreCollision (MonoSingleton<CombatManager> .Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider> (), lCollider, true);
        Physics.IgnoreLayerCollision (LayerConstants.ENEMY, LayerConstants.ARENA_LIMIT, true);

        base.OnExitSpawning();
    }

    /// <summary>
    /// Orders the data's attack list by m_Attack ascending; the comparer returns 1 for equal keys.
    /// </summary>
    private void SortAttackList()
    {
        m_Data.m_GeneralMagmarVehicleAttack.Sort((GeneralMagmarVehicleAttackData aAttackData, GeneralMagmarVehicleAttackData aAnotherAttackData) =>
            {
                if (aAttackData.m_Attack < aAnotherAttackData.m_Attack)
                    return -1;
                else
                    return 1;
            });
    }

    /// <summary>
    /// Fills each slot from the data list entry at the same index, so the list needs at least
    /// m_Cooldown.Length (4) entries.
    /// </summary>
    private void ResetCooldown()
    {
        for (int lIt = 0; lIt < m_Cooldown.Length; lIt++)
        {
            m_Cooldown[lIt] = m_Data.m_GeneralMagmarVehicleAttack[lIt].m_Cooldown;
        }
    }

    /// <summary>
    /// Starts the hit data at 0 damage, then SetStatsAndAttackHitData runs the base stat init again
    /// and replaces it with one built from the damage stat.
    /// </summary>
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        m_AttackHitData = new HitData(0, this, null);

        SetStatsAndAttackHitData();
    }

    private void SetStatsAndAttackHitData()
    {
        base.InitEnemyStats();
        m_AttackHitData = new HitData(GetEnemyStat(DAMAGE_STAT_NAME), this, null);

        // PointForward damage is cached separately because OnUpdatePointForward writes it straight
        // into FlatDamage/MinDamage instead of going through ResetHitData.
        m_PointFowardDamage = GetEnemyStat("PointForward");
    }

    /// <summary>
    /// Moves the combat camera toward aNewPos by aSmooth units per second, one step per frame; with
    /// aSmooth 10 and a 0.02 s frame that is 0.2 units. Vector3.MoveTowards lands exactly on the
    /// target once within a step, so the equality test ends the loop.
    /// </summary>
    private IEnumerator MoveCamera(Vector3 aNewPos , float aSmooth)
    {
        while (MonoSingleton<CombatManager>.Instance.GetCombatCamera.transform.position != aNewPos) {
            MonoSingleton<CombatManager>.Instance.GetCombatCamera.transform.position = Vector3.MoveTowards (MonoSingleton<CombatManager>.Instance.GetCombatCamera.transform.position, aNewPos, Time.deltaTime * aSmooth);
            yield return 0;
        }
    }

    #endregion

    #region Idle
    /// <summary>
    /// Waits 2.5 s on the first idle after StartCombat and 1.5 s on later ones, then turns
    /// m_NextAttack into a state. The timer restarts at 0 whether or not a state is chosen.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        m_Idle_Delta += Time.deltaTime;
        if ((m_InitialLoading && m_Idle_Delta < 2.5f) || (!m_InitialLoading && m_Idle_Delta < 1.5f))
            return;

        m_Idle_Delta = 0;
        // The first idle after StartCombat always opens with a drive-by and clears the flag, so
        // later idles use the 1.5 s wait.
        if (m_InitialLoading)
        {
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY);
            m_InitialLoading = false;
        }

        // Left at COUNT for None or for an attack with no case, in which case the vehicle stays
        // idle for another wait. PointForward and SweepSideways are reached through READYAIMFIRE
        // and the screen states; DragonBreath first drives to the middle.
        GENERAL_MAGMAR_VEHICLE_STATE lNextAttack = GENERAL_MAGMAR_VEHICLE_STATE.COUNT;
        switch (m_NextAttack)
        {
            case GeneralMagmarVehicleAttack.ReadyAimFire:
                lNextAttack = GENERAL_MAGMAR_VEHICLE_STATE.READYAIMFIRE;
                break;

            case GeneralMagmarVehicleAttack.DriveBy:
                lNextAttack = GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY;
                break;

            case GeneralMagmarVehicleAttack.DragonBreath:
                lNextAttack = GENERAL_MAGMAR_VEHICLE_STATE.GET_MIDDLE_SCREEN;
                break;

            case GeneralMagmarVehicleAttack.SustainedFire:
                lNextAttack = GENERAL_MAGMAR_VEHICLE_STATE.SUSTAINEDFIRE;
                break;
        }

        if (lNextAttack != GENERAL_MAGMAR_VEHICLE_STATE.COUNT) 
        {
            mStateMachine.SetState(lNextAttack);
        }
    }

    /// <summary>
    /// Clears both idle flags so the next state's animation is not held by them.
    /// </summary>
    protected override void OnExitIdle()
    {
        mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, false);
        mAnimator.SetBool(IDLE_ANIMATION, false);
    }

    /// <summary>
    /// Returns to idle: swaps the top-speed engine sound back to the running loop, stops the wheels
    /// and sets the idle flag that matches the phase.
    /// </summary>
    public override void GoIdle()
    {
        base.GoIdle();
        
        if (m_EngineSfx != null &&  m_EngineSfx.audioID == "GMV_TopSpeed_SFX") {
            m_EngineSfx.Stop();
            m_EngineSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound("GeneralMagmarVehicle_EngineRunning_SFX",
                                                                  transform.position,
                                                                  0.0f,
                                                                  500);
        }
        // SetWheelsMovementType clears both idle flags, so the idle flag below must be set after
        // this call. The IDLE type also freezes the rigidbody's position.
        SetWheelsMovementType(EWheelsMovementType.IDLE);

        if (!CurrentPhase.m_DragonMode)
        {
            mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, false);
            mAnimator.SetBool(IDLE_ANIMATION, true);
        }
        else
        {
            mAnimator.SetBool(IDLE_ANIMATION, false);
            mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, true);
        }
    }
    #endregion

    #region SweepSideways
    /// <summary>
    /// Faces away from the side the vehicle is on (-1 when left of center), sets damage and starts
    /// the sweep component. It then snaps z to the top center and drives to the nearest in-zone
    /// point on that side until DestinationReachedSweepSidewaysEvent fires.
    /// </summary>
    private void OnEnterSweepSideways()
    {
        float lLookDir = 1.0f;
        mAnimator.SetBool(IDLE_ANIMATION, false);
        m_SweepSidewaysReached = false;

        if (transform.position.x < m_TopCombatCenter.x)
            lLookDir = -1;

        // Bonus is the stat times the multiplier, truncated: a stat of 40 with multiplier 0.25
        // adds 10.
        m_AttackHitData.ResetHitData(GetEnemyStat("SweepSideways"));
        if (m_Enraged)
            m_AttackHitData.AddBonusDamage((int)(GetEnemyStat("SweepSideways") * m_Data.m_EnragedMultiplier));
        
        m_SweepSideways.Init(m_AttackHitData, this, m_Data, lLookDir, m_VisualReference, CurrentPhase.m_DragonMode);

        if (lLookDir == -1)
        {
            if (!CurrentPhase.m_DragonMode)
                mAnimator.SetBool(SWEEPSIDEWAYS_LEFT_ANIMATION, true);
            else
                mAnimator.SetBool(DRAGON_SWEEPSIDEWAYS_LEFT_ANIMATION, true);
        }
        else
        {
            if (!CurrentPhase.m_DragonMode)
                mAnimator.SetBool(SWEEPSIDEWAYS_RIGHT_ANIMATION, true);
            else
                mAnimator.SetBool(DRAGON_SWEEPSIDEWAYS_RIGHT_ANIMATION, true);
        }

        SetWheelsMovementType(EWheelsMovementType.FORWARD);

        //Get VehicleOut Pos
        transform.position = new Vector3(transform.position.x, transform.position.y, m_TopCombatCenter.z);
        // GetClosestPosInZone picks the same side as lLookDir, because both test x against
        // m_TopCombatCenter.x.
        m_Destination = GetClosestPosInZone();
        LookAtPosition(m_Destination);
        MoveTowards(m_Destination, false, true);
        // Unsubscribed by DestinationReachedSweepSidewaysEvent itself, so it fires once per sweep.
        OnDestinationReached += DestinationReachedSweepSidewaysEvent;
    }

    /// <summary>
    /// Keeps driving each frame until the reach event sets m_SweepSidewaysReached.
    /// </summary>
    private void OnUpdateSweepSideways()
    {
        if (!m_SweepSidewaysReached)
            MoveTowards(m_Destination, false, true);
    }

    /// <summary>
    /// The sweep is one outcome of ReadyAimFire, so it resets that attack's cooldown, then clears
    /// the queue so Update chooses again.
    /// </summary>
    private void OnExitSweepSideways()
    {
        m_Cooldown[(int)GeneralMagmarVehicleAttack.ReadyAimFire] = m_Data.m_GeneralMagmarVehicleAttack[(int)GeneralMagmarVehicleAttack.ReadyAimFire].m_Cooldown;
        m_NextAttack = GeneralMagmarVehicleAttack.None;
    }

    /// <summary>
    /// Stops the wheels, which freezes the rigidbody's position, and unsubscribes so later arrivals
    /// in other states do not call this handler.
    /// </summary>
    private void DestinationReachedSweepSidewaysEvent()
    {
        SetWheelsMovementType(EWheelsMovementType.IDLE);
        m_SweepSidewaysReached = true;
        OnDestinationReached -= DestinationReachedSweepSidewaysEvent;
    }

    /// <summary>
    /// Ends a sweep: clears the animator flags, stops the component, returns to idle and clears the
    /// ReadyAimFire variant. The null check covers CancelAttackForCutscene having nulled the
    /// component.
    /// </summary>
    private void EndSweep()
    {
        EndSweepAnimator();

        if (m_SweepSideways != null)
            m_SweepSideways.StopAll();

        GoIdle();
        m_ReadyAimFireAttack = GeneralMagmarReadyAimFireAttack.None;
    }

    /// <summary>
    /// Clears all four sweep flags, since the caller does not track which one was set.
    /// </summary>
    private void EndSweepAnimator()
    {
        mAnimator.SetBool(SWEEPSIDEWAYS_LEFT_ANIMATION, false);
        mAnimator.SetBool(DRAGON_SWEEPSIDEWAYS_LEFT_ANIMATION, false);
        mAnimator.SetBool(SWEEPSIDEWAYS_RIGHT_ANIMATION, false);
        mAnimator.SetBool(DRAGON_SWEEPSIDEWAYS_RIGHT_ANIMATION, false);
    }
    #endregion

    #region PointForward
    /// <summary>
    /// Resets the warm-up timer, faces the effect away from the vehicle's side, sets damage and
    /// generates a first fire line.
    /// </summary>
    private void OnEnterPointForward()
    {
        m_PointForwardWarmUp_Delta = 0.0f;
        float lLookDir = 1.0f;

        if (transform.position.x < m_TopCombatCenter.x)
            lLookDir = -1;

        m_PointForwardFx.WarmUp(lLookDir, m_Data, m_VisualReference);
        m_AttackHitData.ResetHitData(GetEnemyStat("PointForward"));
        if (m_Enraged)
            m_AttackHitData.AddBonusDamage((int)(GetEnemyStat("PointForward") * m_Data.m_EnragedMultiplier));

        m_PointForwardFx.GenerateFireLine(m_AttackHitData, this);
    }

    /// <summary>
    /// After m_WarmUpDelay, and for as long as the effect reports WarmUpDone false, writes the
    /// cached damage into the hit data and regenerates the fire line each frame. The state returns
    /// to idle once the effect is no longer Active.
    /// </summary>
    private void OnUpdatePointForward()
    {
        m_PointForwardWarmUp_Delta += Time.deltaTime;

        if (!m_PointForwardFx.WarmUpDone && m_PointForwardWarmUp_Delta > m_Data.m_PointForwardData.m_WarmUpDelay)
        {
            // Bonus is truncated by the int cast: 25 base with multiplier 0.3 gives 25 + 7 = 32.
            int lDamage = (m_Enraged)? m_PointFowardDamage + (int)(m_PointFowardDamage*m_Data.m_EnragedMultiplier) : m_PointFowardDamage;

            m_AttackHitData.FlatDamage = lDamage;
            m_AttackHitData.MinDamage = lDamage;
            m_PointForwardFx.GenerateFireLine(m_AttackHitData, this);
        }

        if (!m_PointForwardFx.Active)
            GoIdle();
    }

    /// <summary>
    /// Resets the ReadyAimFire cooldown and clears the queued attack and its variant, so the next
    /// choice starts from scratch.
    /// </summary>
    private void OnExitPointForward()
    {
        m_NextAttack = GeneralMagmarVehicleAttack.None;
        m_Cooldown[(int)GeneralMagmarVehicleAttack.ReadyAimFire] = m_Data.m_GeneralMagmarVehicleAttack[(int)GeneralMagmarVehicleAttack.ReadyAimFire].m_Cooldown;
        m_ReadyAimFireAttack = GeneralMagmarReadyAimFireAttack.None;
    }
    #endregion //PointForward

    #region DriveBy
    /// <summary>
    /// Shows the idle pose for the phase during the 1.5 s before rolling, and starts the drive-by
    /// component.
    /// </summary>
    private void OnEnterDriveBy()
    {
        m_DriveByRolling = false;
        m_DriveByDelay = 0.0f;

        if (CurrentPhase.m_DragonMode)
            mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, true);
        else
            mAnimator.SetBool(IDLE_ANIMATION, true);

        DriveByAttack();
    }

    /// <summary>
    /// After 1.5 s it slows the vehicle, targets the opposite off-screen point and starts rolling
    /// once; from then on it attacks and drives each frame. Reaching the point fires
    /// DestinationReachedGetOutEvent, which moves on to GET_IN_SCREEN.
    /// </summary>
    private void OnUpdateDriveBy()
    {
        m_DriveByDelay += Time.deltaTime;

        if (m_DriveByDelay > 1.5f && !m_DriveByRolling)
        {
            // Paired with the opposite ChangeGlobalSpeed call in OnExitDriveBy, so the two amounts
            // must stay equal.
            ChangeGlobalSpeed(-m_Data.m_DriveByVehicleSpeedNegativePecentage);
            m_Destination = GetOppositeOutScreenPos();
            OnDestinationReached += DestinationReachedGetOutEvent;
            SetWheelsMovementType(EWheelsMovementType.FORWARD);
            m_DriveByRolling = true;

        }else if (m_DriveByRolling)
        {
            m_DriveByAttack.Attacking();

            MoveTowards(m_Destination, false, true);

        }
    }

    /// <summary>
    /// Restores speed, stops the drive-by component, resets its cooldown and clears the queue.
    /// </summary>
    private void OnExitDriveBy()
    {
        ChangeGlobalSpeed(m_Data.m_DriveByVehicleSpeedNegativePecentage);
        m_DriveByAttack.StopAll();
        m_Cooldown[(int)GeneralMagmarVehicleAttack.DriveBy] = m_Data.m_GeneralMagmarVehicleAttack[(int)GeneralMagmarVehicleAttack.DriveBy].m_Cooldown;
        m_NextAttack = GeneralMagmarVehicleAttack.None;
    }

    /// <summary>
    /// Sets drive-by damage, with the enraged bonus when set, and passes the side-based direction
    /// to the component.
    /// </summary>
    private void DriveByAttack()
    {
        float lLookDir = 1.0f;

        if (transform.position.x < m_TopCombatCenter.x)
            lLookDir = -1;

        m_AttackHitData.ResetHitData(GetEnemyStat("DriveBy"));
        if (m_Enraged)
            m_AttackHitData.AddBonusDamage((int)(GetEnemyStat("DriveBy") * m_Data.m_EnragedMultiplier));
        
        m_DriveByAttack.Init(m_AttackHitData, this, m_Data, lLookDir, m_VisualReference, CurrentPhase.m_DragonMode);
    }
    #endregion

    #region DragonMode Transform
    /// <summary>
    /// Makes the vehicle invincible until ExitDragonTransform, plays the transform sound and
    /// animation, and clears the queued attack.
    /// </summary>
    private void OnEnterDragonTransform()
    {
        IsInvincible = true;
        MonoSingleton<AudioManager>.Instance.PlaySound("GeneralMagmarVehicle_Transform_SFX", transform, 1.0f, 0, 0);
        mAnimator.SetBool("DragonTransform", true);
        m_NextAttack = GeneralMagmarVehicleAttack.None;

        // SPECIAL CASE!!! 
        BoxCollider lCollider = GetComponent<BoxCollider>();
        // Deepens the box collider to center z 2 and size z 6 for the dragon form. Nothing in this
        // class reverts these values.
        if (lCollider)
        {
            Vector3 lCenter = new Vector3(lCollider.center.x, lCollider.center.y, 2.0f);
            lCollider.center = lCenter;

            lCenter.Set(lCollider.size.x, lCollider.size.y, 6.0f);
            lCollider.size = lCenter;
        }        
    }

    /// <summary>
    /// The state is left only through ExitDragonTransform.
    /// </summary>
    private void OnUpdateDragonTransform()
    {
    }

    //Called in animation
    private void ExitDragonTransform()
    {
        // Ends invincibility and returns to idle once the transform animation finishes.
        IsInvincible = false;
        mAnimator.SetBool("DragonTransform", false);
        GoIdle();
    }

    #endregion //DragonMode Transform

    #region DragonBreath
    /// <summary>
    /// Retargets the knight, sets breath damage, starts the component, and stops the rigidbody so
    /// the vehicle turns in place.
    /// </summary>
    private void OnEnterDragonBreath()
    {
        m_DragonSearch_Delta = 0.0f;
        SetTarget(MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetComponent<HitableObject>());
        m_AttackHitData.ResetHitData(GetEnemyStat(DRAGONBREATH_ANIMATION));

        if (m_Enraged)
            m_AttackHitData.AddBonusDamage((int)(GetEnemyStat(DRAGONBREATH_ANIMATION) * m_Data.m_EnragedMultiplier));

        m_DragonBreath.Init(m_AttackHitData, this, m_Data, m_VisualReference);
        // The knight's position is taken once here; later knight movement is not followed while
        // the vehicle turns.
        m_Destination = m_Target.transform.position;
        m_RigidBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Runs the breath in stages, chosen by the component's flags in this order: turn toward the
    /// knight, then the vortex, then the fire breath, then turn toward the opposite off-screen
    /// point and leave.
    /// </summary>
    private void OnUpdateDragonBreath()
    {
        m_DragonSearch_Delta += Time.deltaTime;

        if (!m_DragonBreath.LockOn)
        {
            // Locks on when facing within 5 degrees (RotateTowardsPosition returns false) or when
            // the search time limit runs out, whichever comes first.
            if (!RotateTowardsPosition(m_Destination, 1) || m_DragonSearch_Delta > m_Data.m_DragonBreathData.m_DragonSearchMaxTime)
            {
                m_DragonBreath.LockOn = true;
                SetWheelsMovementType(EWheelsMovementType.IDLE);
            }
        }
        else if (m_DragonBreath.LockOn && !m_DragonBreath.CycloneAttack)
        {
            // Called every frame until the component reports CycloneAttack.
            m_DragonBreath.CreateVortex();
        }
        else if (m_DragonBreath.FireBreathingAttack)
        {
            mAnimator.SetBool(DRAGONBREATH_ANIMATION, true);
            m_DragonBreath.CreateFireBreath();
            // Resets the flag so the closing turn begins anew after the breath.
            m_MiddleTargetFound = false;
        }
        else if(m_DragonBreath.AttackCompleted)
        {
            // Recomputed each frame from the vehicle's current side, so the exit point follows the
            // vehicle's position.
            m_Destination = GetOppositeOutScreenPos();

            if (!m_MiddleTargetFound)
            {
                if (!RotateTowardsPosition(m_Destination, 1))
                    m_MiddleTargetFound = true;
            }
            else
            {
                mAnimator.SetBool(DRAGONBREATH_ANIMATION, false);
                m_Cooldown[(int)GeneralMagmarVehicleAttack.DragonBreath] = m_Data.m_GeneralMagmarVehicleAttack[(int)GeneralMagmarVehicleAttack.DragonBreath].m_Cooldown;
                m_NextAttack = GeneralMagmarVehicleAttack.None;
                ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.GET_OUT_SCREEN);
            }
        }
    }
    #endregion

    #region SustainedFire
    /// <summary>
    /// Retargets the knight, sets damage with the enraged bonus, and passes the target to the
    /// component.
    /// </summary>
    private void OnEnterSustainedFire()
    {
        SetTarget(MonoSingleton<CombatManager>.Instance.GetControlledKnight().GetComponent<HitableObject>());
        m_AttackHitData.ResetHitData(GetEnemyStat("SustainedFire"));

        if (m_Enraged)
            m_AttackHitData.AddBonusDamage((int)(GetEnemyStat("SustainedFire") * m_Data.m_EnragedMultiplier));

        m_SustainedFire.Init(m_AttackHitData, this, m_Data, m_VisualReference, m_Target);
    }

    /// <summary>
    /// Returns to idle when the component reports ShouldLaunch; leaving the state resets its
    /// cooldown.
    /// </summary>
    private void OnUpdateSustainedFire()
    {

        if (m_SustainedFire.ShouldLaunch())
            GoIdle();
    }

    private void OnExitSustainedFire()
    {
        m_Cooldown[(int)GeneralMagmarVehicleAttack.SustainedFire] = m_Data.m_GeneralMagmarVehicleAttack[(int)GeneralMagmarVehicleAttack.SustainedFire].m_Cooldown;
        m_NextAttack = GeneralMagmarVehicleAttack.None;
    }
    #endregion //SustainedFire

    #region Out/In Screen
    /// <summary>
    /// Targets the true combat center and sets m_MiddleTargetFound false, so the vehicle turns
    /// before it drives.
    /// </summary>
    private void OnEnterGetMiddleScreen()
    {
        m_Destination = m_CombatCenter;
        SetWheelsMovementType(EWheelsMovementType.FORWARD);
        OnDestinationReached += DestinationReachedGetMiddleEvent;
        m_MiddleTargetFound = false;
    }

    /// <summary>
    /// Turns first and drives only once aligned.
    /// </summary>
    private void OnUpdateGetMiddleScreen()
    {
        if (!m_MiddleTargetFound)
        {
            if(!RotateTowardsPosition(m_Destination, 1))
                m_MiddleTargetFound = true;
        }
        else
        {
            // RotateTowardsPosition set the wheels to IDLE when it aligned, which freezes
            // position; this sets FORWARD again and frees x and z before MoveTowards.
            SetWheelsMovementType(EWheelsMovementType.FORWARD);
            MoveTowards(m_Destination, false, true);
        }
    }

    /// <summary>
    /// Heads for the off-screen point on the far side. Arrival calls DestinationReachedGetOutEvent.
    /// </summary>
    private void OnEnterGetOutScreen()
    {
        mAnimator.SetBool(IDLE_ANIMATION, false);
        m_Destination = GetOppositeOutScreenPos();
        SetWheelsMovementType(EWheelsMovementType.FORWARD);
        OnDestinationReached += DestinationReachedGetOutEvent;
    }

    private void OnUpdateGetOutScreen()
    {
        MoveTowards(m_Destination, false, true);
    }
        
    /// <summary>
    /// Unsubscribes and starts the dragon breath once the vehicle reaches the center.
    /// </summary>
    private void DestinationReachedGetMiddleEvent()
    {
        mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, true);
        OnDestinationReached -= DestinationReachedGetMiddleEvent;
        ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONBREATH);
    }

    /// <summary>
    /// Unsubscribes before anything else so the handler runs once. It then resolves the
    /// ReadyAimFire variant, or advances the phase, before coming back on screen.
    /// </summary>
    private void DestinationReachedGetOutEvent()
    {
        OnDestinationReached -= DestinationReachedGetOutEvent;
        ChooseAttackToLaunch();
        ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.GET_IN_SCREEN);
    }

    /// <summary>
    /// A sweep variant hands over directly to SWEEPSIDEWAYS, which does its own entry drive.
    /// Otherwise the vehicle starts at z -13 and drives to the nearest in-zone point on its side.
    /// </summary>
    private void OnEnterGetInScreen()
    {

        if (m_ReadyAimFireAttack == GeneralMagmarReadyAimFireAttack.SweepSideways)
        {
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.SWEEPSIDEWAYS);
        }
        else
        {
            mAnimator.SetBool(IDLE_ANIMATION, false);
            SetWheelsMovementType(EWheelsMovementType.FORWARD);
            transform.position = new Vector3(transform.position.x, transform.position.y, m_TopCombatCenter.z);
            m_Destination = GetClosestPosInZone();
            LookAtPosition(m_Destination);
            MoveTowards(m_Destination, false, true);
            OnDestinationReached += DestinationReachedGetBackEvent;
        }
    }

    /// <summary>
    /// Keeps driving each frame until DestinationReachedGetBackEvent fires.
    /// </summary>
    private void OnUpdateGetInScreen()
    {
        MoveTowards(m_Destination, false, true);
    }

    /// <summary>
    /// Once back on screen it idles and unsubscribes, then starts a point-forward or drive-by at
    /// once if one is queued.
    /// </summary>
    private void DestinationReachedGetBackEvent()
    {
        GoIdle();
        OnDestinationReached -= DestinationReachedGetBackEvent;
        SetWheelsMovementType(EWheelsMovementType.IDLE);
        EngageNextAttack();
	}
    #endregion

    #region Update/Phase management
    /// <summary>
    /// Each frame counts every cooldown down and, while nothing is queued and the knight is alive,
    /// chooses the next attack.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        for (int lIt = 0; lIt < m_Cooldown.Length; lIt++)
        {
            m_Cooldown[lIt] -= Time.deltaTime;
        }

        // The target must be a KnightController for this check.
        if (m_NextAttack == GeneralMagmarVehicleAttack.None && !(m_Target as KnightController).IsDead())
        {
            ChooseNextAttack();
        }
    }

    /// <summary>
    /// Phase data for m_CurrentPhase; checkPhase clamps the index so it stays within the phase
    /// array.
    /// </summary>
    private GeneralMagmarVehiclePhase CurrentPhase
    {
        get
        {
            return m_Data.m_GenMagmarVehiclePhase[m_CurrentPhase];
        }
    }

    /// <summary>
    /// Advances the phase only while in CHARACTER_STATE.IDLE, alive, and at or below the current
    /// phase's end health percentage. On the last phase the clamp keeps the index in place (3
    /// phases: 2 + 1 = 3, clamped to 2), but the transition still runs whenever the condition
    /// holds.
    /// </summary>
    private bool checkPhase()
    {
        if (HPPercentage <= CurrentPhase.m_HealthPercPhaseEnd && mStateMachine.CompareState(CHARACTER_STATE.IDLE) && !IsDead())
        {
            MonoSingleton<GameAudioManager>.Instance.PlayVO("MagmarRandomQuote", VOType.SecondaryQueued);
            MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote(EKnightType.None);
            m_CurrentPhase++;
            m_CurrentPhase = Mathf.Clamp(m_CurrentPhase, 0, (m_Data.m_GenMagmarVehiclePhase.Length - 1));
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.PHASECHANGE);

            SwitchPhase();

            return true;
        }

        return false;
    }

    /// <summary>
    /// A dragon phase starts the transform and attaches a head flame; any other phase just returns
    /// to idle with the wheels stopped.
    /// </summary>
    private void OnUpdatePhaseChange()
    {
        if (CurrentPhase.m_DragonMode)
        {
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONTRANSFORM);

            // A new flame is played on each entry into a dragon phase and replaces the previous
            // m_HeadFlame reference.
            m_HeadFlame = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_HeadFire, m_VisualReference.m_Head.position, m_VisualReference.m_Head.forward, 0.0f);
            m_HeadFlame.transform.SetParent(m_VisualReference.m_Head);
        }
        else
        {
            GoIdle();
            SetWheelsMovementType(EWheelsMovementType.IDLE);
        }
    }
    #endregion

    #region Death
    /// <summary>
    /// Stops the engine, unhooks wall collisions so the wreck no longer hits the knight, stops the
    /// wheels and plays the death sound.
    /// </summary>
    protected override void OnEnterKO()
    {
        if (m_EngineSfx != null)
        {
            m_EngineSfx.Stop();
            m_EngineSfx = null;
        }

        m_VisualReference.m_WallsCollisionSampler.OnCollisionStart -= CollisionStart;

        SetWheelsMovementType(EWheelsMovementType.IDLE);
        m_DeathBurnStarted = false;
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(DEATH_ANIMATION_SFX,
                                                                      transform.position,
                                                                      0.0f,
                                                                      500);                                                                           
    }

    /// <summary>
    /// The burn effect starts once, when the KO state has lasted 7 s.
    /// </summary>
    protected override void OnUpdateKO()
    {
        if (!m_DeathBurnStarted && mStateMachine.StateTimer >= 7.0f)
        {
            m_DeathBurnStarted = true;
            StartCoroutine(PlayDeathBurnFX(false));
        }
    }
    #endregion

    #region HitHandling

    /// <summary>
    /// On contact with a knight, deals collision damage only outside the dragon breath and while
    /// the wheels are not IDLE, and always knocks the knight back with force 30. The push direction
    /// is vehicle-to-knight with z raised by 2: knight at (3,0,0) from a vehicle at (0,0,0) gives
    /// (3,0,2), about (0.83,0,0.55) once normalized.
    /// </summary>
    private void CollisionStart(GameObject aOther)
    {
        int lKnockBackForce = 30;
        KnightController lOtherKnight = aOther.GetComponent<KnightController>();
        if(lOtherKnight != null)
        {
            if(!mStateMachine.CompareState(GENERAL_MAGMAR_VEHICLE_STATE.DRAGONBREATH) && m_CurrentWheelsMovementType != EWheelsMovementType.IDLE)
            {
                // Overwrites the shared hit data's damage; the next attack's ResetHitData replaces
                // it again.
                m_AttackHitData.FlatDamage = m_Data.m_CollisionDamage;
                m_AttackHitData.MinDamage = m_Data.m_CollisionDamage;
                lOtherKnight.ReceiveHit(m_AttackHitData);
            }

            Vector3 lDirection = lOtherKnight.transform.position - transform.position;
            lDirection.z += 2f;
            lOtherKnight.KnockBack(lDirection.normalized, lKnockBackForce);
        }
    }

    /// <summary>
    /// Applies the hit first so HPPercentage is current, then tests for a phase change.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        base.ReceiveHit(aHitData);

        checkPhase();
    }

    /// <summary>
    /// Starting a coroutine by name requires the string to match the Blink method.
    /// </summary>
    public void BlinkingRed()
    {
        StartCoroutine("Blink");
    }

    /// <summary>
    /// Tints the vehicle red for 0.3 s. A call made while m_ColorModifier is set does nothing, so
    /// blinks never stack.
    /// </summary>
    public IEnumerator Blink()
    {
        if (m_ColorModifier == null)
        {
            m_ColorModifier = gameObject.AddComponent<ColorModifier>();

            m_ColorModifier.Init(Color.red, false, 0.1f);

            yield return new WaitForSeconds(0.3f);

            m_ColorModifier.EffectDone();
            m_ColorModifier = null;
        }
    }
    #endregion //HitReaction

    #region State_Management
    /// <summary>
    /// A phase change takes precedence; otherwise only a point-forward or a drive-by starts here,
    /// and anything else waits for OnUpdateIdle.
    /// </summary>
    private void EngageNextAttack()
    {
        if (checkPhase())
            return;

        if ((m_NextAttack == GeneralMagmarVehicleAttack.ReadyAimFire) && (m_ReadyAimFireAttack == GeneralMagmarReadyAimFireAttack.PointForward))
        {
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD);
        }
        else if (m_NextAttack == GeneralMagmarVehicleAttack.DriveBy)
        {
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY);
        }
    }

    /// <summary>
    /// Picks the ready attack with the highest priority from the current phase's list; because of
    /// &gt;=, later entries win ties and priority 0 qualifies. With two ready attacks both at
    /// priority 2, the later one is chosen; with none ready the result is None.
    /// </summary>
    private void ChooseNextAttack()
    {
        GeneralMagmarVehicleAttack lAttackToLaunch = GeneralMagmarVehicleAttack.None;
        float lPriority = 0.0f;
        foreach (var attack in CurrentPhase.m_Attack)
        {
            if (m_Cooldown[(int)attack] <= 0)
            {
                float lTmpPriority = m_Data.m_GeneralMagmarVehicleAttack[(int)attack].m_Priority;

                if (lTmpPriority >= lPriority)
                {
                    lPriority = lTmpPriority;
                    lAttackToLaunch = attack;
                }
            }
        }

        m_NextAttack = lAttackToLaunch;
    }

    /// <summary>
    /// A phase change takes precedence. For ReadyAimFire, Random.Range(1, 3) returns 1 or 2, so
    /// each variant has an even chance.
    /// </summary>
    private void ChooseAttackToLaunch()
    {
        if (checkPhase())
            return;

        if (m_NextAttack == GeneralMagmarVehicleAttack.ReadyAimFire)
        {
            if (UnityEngine.Random.Range(1, 3) == 1)
                m_ReadyAimFireAttack = GeneralMagmarReadyAimFireAttack.PointForward;
            else
                m_ReadyAimFireAttack = GeneralMagmarReadyAimFireAttack.SweepSideways;
        }       
    }

    /// <summary>
    /// PointForward goes straight to POINTFORWARD; any other result goes to DRIVEBY. The sweep is
    /// reached only through GET_IN_SCREEN.
    /// </summary>
    private void OnEnterReadyAimFireAttack()
    {
        ChooseAttackToLaunch();

        if (m_ReadyAimFireAttack == GeneralMagmarReadyAimFireAttack.PointForward)
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.POINTFORWARD);
        else
            ChangeState(GENERAL_MAGMAR_VEHICLE_STATE.DRIVEBY);
    }

    /// <summary>
    /// Casts up to 60 units toward the side opposite the vehicle (toward +x while initial loading)
    /// and returns the arena-limit hit pushed 10 further out. At x 4 with center 0 the direction is
    /// -1, so a hit at -20 gives -30. With no hit it returns the center plus 30 units on that side,
    /// keeping the vehicle's own z.
    /// </summary>
    private Vector3 GetOppositeOutScreenPos()
    {
        RaycastHit lHitInfo;
        float lRayDirection = 1f;

        if ( transform.position.x >= m_TopCombatCenter.x && !m_InitialLoading )
        {
            lRayDirection = -1f;
        }

        m_InitialLoading = false;

        Ray lRay = new Ray(transform.position, Vector3.right * lRayDirection);

        if (Physics.Raycast (lRay, out lHitInfo, 60.0f, 1 << LayerConstants.ARENA_LIMIT))
            return lHitInfo.point + OUT_OF_SCREEN_OFFSET * lRayDirection;

        return new Vector3(m_TopCombatCenter.x, m_TopCombatCenter.y, transform.position.z) + NO_RAY_OUT_OF_SCREEN_OFFSET * lRayDirection * 6f; 
    }

    /// <summary>
    /// Casts up to 30 units from the top center toward the vehicle's side and returns the
    /// arena-limit hit pulled 10 back inward. At x -25 the direction is -1, so a hit at -18 gives
    /// -8. With no hit it returns 10 units from the center on that side.
    /// </summary>
    private Vector3 GetClosestPosInZone()
    {
        RaycastHit lHitInfo;
        float lRayDirection = 1f;

        if (transform.position.x < m_TopCombatCenter.x )
        {
            lRayDirection = -1f;
        }

        Ray lRay = new Ray(m_TopCombatCenter, Vector3.right * lRayDirection);

        if (Physics.Raycast(lRay, out lHitInfo, 30.0f, 1 << LayerConstants.ARENA_LIMIT))
            return lHitInfo.point + OUT_OF_SCREEN_OFFSET * -lRayDirection;

        return m_TopCombatCenter + NO_RAY_OUT_OF_SCREEN_OFFSET * lRayDirection * 2f; 
    }

    /// <summary>
    /// Turns the visual instantly, flattened to the horizontal plane; the rigidbody itself has
    /// rotation frozen.
    /// </summary>
    private void LookAtPosition(Vector3 aPosition)
    {
        Vector3 lTargetDir = aPosition - transform.position;
        lTargetDir.y = 0;

        VisualTransform.forward = lTargetDir;
      
    }

    /// <summary>
    /// Does nothing if the type is unchanged. Otherwise it clears every movement and idle flag,
    /// sets the one for the new type and phase, and applies the rigidbody constraints.
    /// </summary>
    private void SetWheelsMovementType(EWheelsMovementType aType)
    {
        if (m_CurrentWheelsMovementType == aType)
            return;

        mAnimator.SetBool(WHEEL_RIGHT_ANIMATION, false);
        mAnimator.SetBool(WHEEL_LEFT_ANIMATION, false);
        mAnimator.SetBool(DRAGON_WHEEL_RIGHT_ANIMATION, false);
        mAnimator.SetBool(DRAGON_WHEEL_LEFT_ANIMATION, false);
        mAnimator.SetBool(MOVE_ANIMATION, false);
        mAnimator.SetBool(DRAGON_MOVE_ANIMATION, false);
        mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, false);
        mAnimator.SetBool(IDLE_ANIMATION, false);

        // Switches to the top-speed sound only when leaving idle from the running loop; GoIdle
        // switches it back.
        if (m_EngineSfx != null && m_EngineSfx.audioID == "GeneralMagmarVehicle_EngineRunning_SFX" && aType != EWheelsMovementType.IDLE) {
            
            m_EngineSfx.Stop();
            m_EngineSfx = MonoSingleton<GameAudioManager>.Instance.Play3DSound("GMV_TopSpeed_SFX",
                                                                  transform.position,
                                                                  0.0f,
                                                                  500);
        }

        switch (aType)
        {
            case EWheelsMovementType.FORWARD:
                if (CurrentPhase.m_DragonMode)
                    mAnimator.SetBool(DRAGON_MOVE_ANIMATION, true);
                else
                    mAnimator.SetBool(MOVE_ANIMATION, true);
                break;

            case EWheelsMovementType.TURN_LEFT:
                if (CurrentPhase.m_DragonMode)
                    mAnimator.SetBool(DRAGON_WHEEL_LEFT_ANIMATION, true);
                else
                    mAnimator.SetBool(WHEEL_LEFT_ANIMATION, true);
                break;

            case EWheelsMovementType.TURN_RIGHT:
                if (CurrentPhase.m_DragonMode)
                    mAnimator.SetBool(DRAGON_WHEEL_RIGHT_ANIMATION, true);
                else
                    mAnimator.SetBool(WHEEL_RIGHT_ANIMATION, true);
                break;

            // IDLE and EXHAUSTED leave all movement flags off; GoIdle sets the idle pose itself
            // after calling this.
            default:
                if (CurrentPhase.m_DragonMode)
                    mAnimator.SetBool(DRAGONMODEIDLE_ANIMATION, false);
                else
                    mAnimator.SetBool(IDLE_ANIMATION, false);
                break;
        }

        m_CurrentWheelsMovementType = aType;
        // Idle freezes x, y and z so collisions cannot push the vehicle; moving frees x and z but
        // keeps y fixed. Rotation is always frozen.
        if (m_CurrentWheelsMovementType == EWheelsMovementType.IDLE)
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation
                                                  | RigidbodyConstraints.FreezePositionX
                                                  | RigidbodyConstraints.FreezePositionY
                                                  | RigidbodyConstraints.FreezePositionZ;
        else
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation
                                                  | RigidbodyConstraints.FreezePositionY;
    }

    /// <summary>
    /// Returns false once the visual faces aPosition within 5 degrees; otherwise it turns the
    /// visual a step and returns true, showing turn-right or turn-left wheels.
    /// </summary>
    private bool RotateTowardsPosition(Vector3 aPosition, float aAngularSpeed)
    {
        aPosition.y = transform.position.y;
        Quaternion lTargetRotation =  Quaternion.LookRotation((aPosition - transform.position).normalized);
        Quaternion lVisualRotation = Quaternion.LookRotation(VisualTransform.forward);

        // Example: target yaw 30, visual yaw 350 gives -320, wrapped to 40, which turns right.
        float lTargetAngle = lTargetRotation.eulerAngles.y - lVisualRotation.eulerAngles.y;

        // Put Target Angles in the ranges of 0 to 360
        if (lTargetAngle < 0.0f)
        {
            lTargetAngle += 360.0f;
        }

        // Make sure Target has precedence over Complement Angle
        if (lTargetAngle < 5.0f || lTargetAngle > 355.0f)
        {
            SetWheelsMovementType(EWheelsMovementType.IDLE);
            return false;
        }
        else if (lTargetAngle < 180.0f && lTargetAngle > 0.0f)
        {
            // The Slerp factor deltaTime * speed moves only a fraction of the remaining angle each
            // frame, so the 5 degree window is what lets the turn finish.
            VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, lTargetRotation, Time.deltaTime * aAngularSpeed);
            SetWheelsMovementType (EWheelsMovementType.TURN_RIGHT);
        }
        else
        {
            VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, lTargetRotation, Time.deltaTime * aAngularSpeed);
            SetWheelsMovementType (EWheelsMovementType.TURN_LEFT);
        }

        return true;
    }

    #endregion //State_Management

    #region Visual Effects/Death
    /// <summary>
    /// Restores enemy/arena-limit collisions, idles, then stops and nulls every attack component
    /// and pools the head flame, so no attack keeps running during the cutscene.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        Physics.IgnoreLayerCollision (LayerConstants.ENEMY, LayerConstants.ARENA_LIMIT, false);
        GoIdle();

        if (m_PointForwardFx != null)
        {
            m_PointForwardFx.StopAll();
            m_PointForwardFx = null;
        }

        if (m_SweepSideways)
        {
            m_SweepSideways.StopAll();
            m_SweepSideways = null;
        }

        if (m_SustainedFire)
        {
            m_SustainedFire.StopAll();
            m_SustainedFire = null;
        }

        if (m_DragonBreath)
        {
            m_DragonBreath.StopAll();
            m_DragonBreath = null;
        }

        if (m_DriveByAttack)
        {
            m_DriveByAttack.StopAll();
            m_DriveByAttack = null;
        }

        if (m_HeadFlame != null)
        {
            m_HeadFlame.AddToPool();
            m_HeadFlame = null;
        }
    }

    /// <summary>
    /// Stops the engine loop before base cleanup so it does not keep playing after the vehicle is
    /// destroyed.
    /// </summary>
    protected void OnDestroy()
    {
        if (m_EngineSfx != null)
        {
            m_EngineSfx.Stop();
            m_EngineSfx = null;
        }

        base.OnDestroy();
    }
    #endregion //Visual Effects/Death
}
