/*
 * Runs a charge attack as a state machine built in Awake and advanced from Update, FixedUpdate and
 * LateUpdate. StartSparkkCharge stores the charge data and enters In. Outside calls move In to
 * Loop and Out to WalkBack, and the other transitions are chosen here. In Loop the rigidbody's
 * velocity drives the body along its level facing, hurting the controlled knight and listed
 * enemies on contact. A wall or timeout turns it toward the knight a limited number of times and
 * then goes Out. WalkBack steers to the combat zone center and then to the hinge joint, enters
 * Idle and hooks the body back, and while unhooked LateUpdate pins the root joint and the height.
 */
using System;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;
using UnityEngine.Serialization;

public class SparkkCharge : MonoBehaviour
{
    /// <summary>
    /// States registered in InitStateMachine; Count gets no handlers and is never set here.
    /// </summary>
    public enum eSparkkChargeState
    {
        Idle,
        In,
        Loop,
        Out,
        ChangeDirection,
        WalkBack,
        Count
    }

    // components
    public Transform m_JestroVehicleTransform;
    /// <summary>
    /// Target steered to at the end of WalkBack; touching it, as seen by
    /// m_HingeJointCollisionSampler, ends the charge.
    /// </summary>
    public GameObject m_HingeJoint;

    public Animator m_Animator;
    /// <summary>
    /// Becomes a child of this transform while unhooked and returns under this transform's parent
    /// when hooked again.
    /// </summary>
    public Transform m_SparkkRootJoint;

    //used for damages
    public Rigidbody m_Rigidbody;
    public Collider m_SparkkCollider;
    /// <summary>
    /// Its bounds must contain the combat zone center for WalkBack to treat that center as reached.
    /// </summary>
    public Collider m_SparkkDistanceCollider;
    /// <summary>
    /// Damage sampler tests contact with the knight and enemies in Loop; the wall sampler is
    /// queried on the arena limit layer.
    /// </summary>
    public CollisionSampler m_DamageCollisionSampler;
    public CollisionSampler m_WallCollisionSampler;
    public CollisionSampler m_HingeJointCollisionSampler;

    /// <summary>
    /// Added to this GameObject on the first charge and reused; KillSparkkCharge kills it and
    /// clears the field, so the next charge adds a new one.
    /// </summary>
    SparkkChargeSeaDragonTrail m_SeaDragonTrail;

    // references
    JestroVehicle m_JestroVehicle;

    StateMachineGame m_StateMachine;

    /// <summary>
    /// Captured as In ends and restored when the Sparkk is hooked back.
    /// </summary>
    Vector3 m_OriginalPosition;
    Quaternion m_OriginalRotation;

    SparkkChargeData m_SparkkChargeData;

    HitData m_SparkkChargeHitData;
    HitData m_SparkkChargeSeaDragonWaveHitData;

    PlayingFX m_EmpoweredSparkkFX;
    PlayingFX m_AnticipationFX;

    /// <summary>
    /// Read once per charge from the current combat zone; its y is also the fixed height used by
    /// KeepSparkkAtGroundLevel.
    /// </summary>
    Vector3 m_CombatZoneCenter;

    /// <summary>
    /// Turns made in this charge; reset only by StartSparkkCharge and KillSparkkCharge.
    /// </summary>
    int m_NumberOfChangeDirection;

    bool m_ReachedCombatZoneCenter;

    /// <summary>
    /// Each hit flag gates a cooldown: while set, its timer counts up and no further hits of that
    /// kind are dealt.
    /// </summary>
    bool m_KnightHit;
    float m_ChargeHitKnightTimer;

    bool m_EnemyHit;
    float m_ChargeHitEnemyTimer;
    float m_ChargeTimeoutTimer;

    float m_WallCollisionCheckTimer;

    const string ENEMY_LAYER = "Enemy";
    const string JESTRO_VEHICLE_TAG = "JestroVehicle";
    const string CHANGE_DIRECTION_RIGHT_ANIMFLAG = "SparkkChargeChangeDirectionRight";
    const string CHANGE_DIRECTION_LEFT_ANIMFLAG = "SparkkChargeChangeDirectionLeft";
    const string CHANGE_DIRECTION_DONE_ANIMFLAG = "SparkkChargeChangeDirectionDone";

    private const string SPARKK_CHARGE_WALK_LOOP_SFX = "JestroVehicle_SparkksWaterFootsteps_SFX";
    private const string SPARKK_JESTRO_CALLBACK_SFX = "JestroVehicle_CallBack_SFX";

    /// <summary>
    /// False only while unhooked; LateUpdate applies the joint and height corrections only then.
    /// </summary>
    public bool m_SparkkHooked = true;

    /// <summary>
    /// Builds the state machine once and enters Idle; the vehicle reference is not set here, so
    /// Init must still run before a charge.
    /// </summary>
    void Awake()
    {
        m_ReachedCombatZoneCenter = false;
        m_StateMachine = new StateMachineGame();
        InitStateMachine();

        m_ChargeHitKnightTimer = 0f;
        m_ChargeHitEnemyTimer = 0f;
        m_KnightHit = false;
        m_EnemyHit = false;

        m_SparkkHooked = true;
    }

    /// <summary>
    /// Requires m_JestroVehicleTransform to carry a JestroVehicle, since the charge states and hit
    /// checks call into it.
    /// </summary>
    public void Init()
    {
        m_JestroVehicle = m_JestroVehicleTransform.GetComponent<JestroVehicle>();

        m_ReachedCombatZoneCenter = false;

        m_ChargeHitKnightTimer = 0f;
        m_ChargeHitEnemyTimer = 0f;
        m_KnightHit = false;
        m_EnemyHit = false;

        m_SparkkHooked = true;
    }

    void InitStateMachine()
    {
        m_StateMachine.AddState(eSparkkChargeState.Idle, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(eSparkkChargeState.Idle, StateMachineGame.TypeActionState.Update, OnUpdateIdle);
        m_StateMachine.AddState(eSparkkChargeState.Idle, StateMachineGame.TypeActionState.OnExit, OnExitIdle);

        m_StateMachine.AddState(eSparkkChargeState.In, StateMachineGame.TypeActionState.OnEnter, OnEnterIn);
        m_StateMachine.AddState(eSparkkChargeState.In, StateMachineGame.TypeActionState.Update, OnUpdateIn);
        m_StateMachine.AddState(eSparkkChargeState.In, StateMachineGame.TypeActionState.OnExit, OnExitIn);

        m_StateMachine.AddState(eSparkkChargeState.Loop, StateMachineGame.TypeActionState.OnEnter, OnEnterLoop);
        m_StateMachine.AddState(eSparkkChargeState.Loop, StateMachineGame.TypeActionState.Update, OnUpdateLoop);
        m_StateMachine.AddState(eSparkkChargeState.Loop, StateMachineGame.TypeActionState.OnExit, OnExitLoop);

        m_StateMachine.AddState(eSparkkChargeState.Out, StateMachineGame.TypeActionState.OnEnter, OnEnterOut);
        m_StateMachine.AddState(eSparkkChargeState.Out, StateMachineGame.TypeActionState.Update, OnUpdateOut);
        m_StateMachine.AddState(eSparkkChargeState.Out, StateMachineGame.TypeActionState.OnExit, OnExitOut);

        m_StateMachine.AddState(eSparkkChargeState.WalkBack, StateMachineGame.TypeActionState.OnEnter, OnEnterWalkBack);
        m_StateMachine.AddState(eSparkkChargeState.WalkBack, StateMachineGame.TypeActionState.Update, OnUpdateWalkBack);
        m_StateMachine.AddState(eSparkkChargeState.WalkBack, StateMachineGame.TypeActionState.OnExit, OnExitWalkBack);

        m_StateMachine.AddState(eSparkkChargeState.ChangeDirection, StateMachineGame.TypeActionState.OnEnter, OnEnterChangeDirection);
        m_StateMachine.AddState(eSparkkChargeState.ChangeDirection, StateMachineGame.TypeActionState.Update, OnUpdateChangeDirection);
        m_StateMachine.AddState(eSparkkChargeState.ChangeDirection, StateMachineGame.TypeActionState.OnExit, OnExitChangeDirection);

        m_StateMachine.SetState(eSparkkChargeState.Idle);
    }

    void Update()
    {
        m_StateMachine.SMUpdate();
    }

    void FixedUpdate()
    {
        m_StateMachine.SMFixedUpdate();
    }
    /// <summary>
    /// Runs after the state machine's late update, so while unhooked the joint reset and height
    /// clamp override what this frame left.
    /// </summary>
    void LateUpdate()
    {
        m_StateMachine.SMLateUpdate();
        if (!m_SparkkHooked)
        {
            SparkkJointPositionHack();
            KeepSparkkAtGroundLevel();
        }
    }

    void OnEnterIdle()
    {
        m_KnightHit = false;
        m_EnemyHit = false;
        m_Animator.SetBool("SparkkChargeInProgress", false);
    }

    void OnUpdateIdle()
    {
    }

    void OnExitIdle()
    {

    }

    void OnEnterIn()
    {
        m_Animator.SetBool("SparkkChargeInProgress", true);
        m_Animator.SetBool("SparkkChargeIn", true);
        AddEmpoweredFX();
    }

    void OnUpdateIn()
    {

    }

    /// <summary>
    /// SetOriginalValues must run before UnhookSparkk, which moves this transform to that stored
    /// position; the platform teleport is handed to the dissolve as its callback.
    /// </summary>
    void OnExitIn()
    {
        m_Animator.SetBool("SparkkChargeIn", false);
        SetOriginalValues();
        m_JestroVehicle.DissolveAndCallback(TeleportJestroVehicleToPlatform, false, false);
        m_JestroVehicle.AddProtectiveDomeOnSparkk();
        UnhookSparkk();
        StartSeaDragon();
    }
    /// <summary>
    /// Parents the root joint here and frees the position axes while rotation stays frozen, so the
    /// velocity set by MoveForwards moves the whole body.
    /// </summary>
    void UnhookSparkk()
    {
        m_SparkkRootJoint.SetParent(transform);
        transform.position = m_OriginalPosition;
        RigidbodyPostionConstraints(false);
        m_SparkkHooked = false;
    }

    /// <summary>
    /// Reset on every entry, including returns from ChangeDirection, so each leg gets a fresh
    /// timeout, a fresh wall-check delay and no carried-over hit cooldown.
    /// </summary>
    void OnEnterLoop()
    {
        m_WallCollisionCheckTimer = 0f;

        m_ChargeHitKnightTimer = 0f;

        m_ChargeHitEnemyTimer = 0f;

        m_ChargeTimeoutTimer = 0f;

        m_KnightHit = false;
        
        m_EnemyHit = false;

        m_Animator.SetBool("SparkkChargeLoop", true);
        // Faces the knight before the anticipation FX is aimed and movement starts along forward.
        LookAtKnight();
        ShowAnticipation();
        //play walk loop sfx

        GameAudioManager.Instance.Play2DSound(SPARKK_CHARGE_WALK_LOOP_SFX, 1f, 0f);
    }

    /// <summary>
    /// Moves first, then runs the timeout, hit and wall checks; after a timeout switches state the
    /// remaining checks still run that frame.
    /// </summary>
    void OnUpdateLoop()
    {
        MoveForwards(m_SparkkChargeData.m_ChargeSpeed);

        ChargeTimeoutTimer();

        KnightCollisionCheck();

        EnemyCollisionCheck();

        ObstacleCollisionCheck();
    }

    void OnExitLoop()
    {
        //stop walk loop sfx
        GameAudioManager.Instance.StopSound(SPARKK_CHARGE_WALK_LOOP_SFX);

        m_WallCollisionCheckTimer = 0f;

        m_ChargeTimeoutTimer = 0f;

        m_ChargeHitKnightTimer = 0f;
        m_ChargeHitEnemyTimer = 0f;

        m_KnightHit = false;
        m_EnemyHit = false;

        m_Animator.SetBool("SparkkChargeLoop", false);
        RemoveAnticipation();


    }

    /// <summary>
    /// Example with m_DelayBetweenChargeHit 1: after a hit the timer grows each frame until it
    /// passes 1 second, the flag clears, and contact is tested again from the next frame. Nothing
    /// happens when no knight is controlled.
    /// </summary>
    void KnightCollisionCheck()
    {        
        if (m_KnightHit)
        {
            m_ChargeHitKnightTimer += Time.deltaTime;

            if (m_ChargeHitKnightTimer > m_SparkkChargeData.m_DelayBetweenChargeHit)
            {
                m_KnightHit = false;
                m_ChargeHitKnightTimer = 0f;
            }
        }
        else
        {
            KnightController knight = CombatManager.Instance.GetControlledKnight();

            if (knight == null)
            {
                return;
            }

            if (m_DamageCollisionSampler.IsCollidingWith(knight.gameObject))
            {
                knight.ReceiveHit(m_SparkkChargeHitData);
                // Knockback goes along this object's right axis, not the charge direction.
                knight.KnockBack(transform.right, m_SparkkChargeData.m_KnockBackForce);
                m_KnightHit = true;
            }
        }
    }

    /// <summary>
    /// One flag covers all enemies: every enemy touching on the same frame is hit, then none is
    /// until the shared cooldown passes.
    /// </summary>
    void EnemyCollisionCheck()
    {
        if (m_EnemyHit)
        {
            m_ChargeHitEnemyTimer += Time.deltaTime;

            if (m_ChargeHitEnemyTimer > m_SparkkChargeData.m_DelayBetweenChargeHit)
            {
                m_EnemyHit = false;
                m_ChargeHitEnemyTimer = 0f;
            }
        }
        else
        {
            System.Collections.ObjectModel.ReadOnlyCollection<EnemyController> enemyControllers = m_JestroVehicle.GetJestroSurpriseEnemies();

            if (enemyControllers == null)
            {
                return;
            }

            for (int i = 0; i < enemyControllers.Count; ++i)
            {
                if (m_DamageCollisionSampler.IsCollidingWith(enemyControllers[i].gameObject))
                {
                    EnemyController enemyController = enemyControllers[i];
                    // Damage is scaled and truncated: 25 with a multiplier of 0.5 gives 12.5, cast
                    // to 12.
                    int damage = (int)(m_SparkkChargeHitData.Damage * m_SparkkChargeData.m_DamageToEnemyMultiplier);                   
                    // New hit data is built per enemy with the vehicle as source, while the knight
                    // receives the stored charge hit data.
                    HitData enemyHitData = new HitData(damage, m_JestroVehicle, null);
                    enemyController.ReceiveHit(enemyHitData);
                    enemyController.KnockBack(transform.right, m_SparkkChargeData.m_KnockBackForce);
                    m_EnemyHit = true;
                }
            }
        }
    }

    /// <summary>
    /// Wall checks begin only after m_DelayBeforeChargeWallCollisionChecks seconds into each Loop,
    /// e.g. 1 second by default, so the wall just turned from is not found again at once.
    /// </summary>
    void ObstacleCollisionCheck()
    {
        if (m_WallCollisionCheckTimer < m_SparkkChargeData.m_DelayBeforeChargeWallCollisionChecks)
        {
            m_WallCollisionCheckTimer += Time.deltaTime;
            return;
        }
        //after a delay check for obstacle collisions
        List<GameObject> collisions = m_WallCollisionSampler.GetCollisions(LayerMaskConstants.ARENA_LIMIT);
        if (collisions.Count > 0)
        {
            m_WallCollisionCheckTimer = 0f;
            GotoChangeDirectionOrOut();
        }
    }

    /// <summary>
    /// Example with m_MaxNumberOfChangeDirection 2: the first and second triggers turn toward the
    /// knight (counter 1, then 2) and the third goes to Out.
    /// </summary>
    void GotoChangeDirectionOrOut()
    {        
        StopMoving();
        //if we didnt change direction too much
        if (m_NumberOfChangeDirection < m_SparkkChargeData.m_MaxNumberOfChangeDirection)
        {
            m_NumberOfChangeDirection++;
            m_StateMachine.SetState(eSparkkChargeState.ChangeDirection);
        }
        else
        {
            m_StateMachine.SetState(eSparkkChargeState.Out);
        }
    }

    /// <summary>
    /// Example: with m_ChargeTimeoutTime 10, a leg with no wall contact ends just after 10 seconds.
    /// </summary>
    void ChargeTimeoutTimer()
    {
        m_ChargeTimeoutTimer += Time.deltaTime;

        if (m_ChargeTimeoutTimer > m_SparkkChargeData.m_ChargeTimeoutTime)
        {
            GotoChangeDirectionOrOut();
            m_ChargeTimeoutTimer = 0f;
        }
    }

    /// <summary>
    /// Picks the turn animation by which side of the current facing the knight is on, and runs the
    /// animator at double speed for the turn.
    /// </summary>
    void OnEnterChangeDirection()
    {
        //set start animation depending on which way to rotate
        if (IsTargetOnRight(transform.forward, CombatManager.Instance.GetControlledKnight().transform.position - transform.position, transform.up))
        {
            m_Animator.SetBool(CHANGE_DIRECTION_RIGHT_ANIMFLAG, true);
        }
        else
        {
            m_Animator.SetBool(CHANGE_DIRECTION_LEFT_ANIMFLAG, true);
        }

        m_Animator.SetBool(CHANGE_DIRECTION_DONE_ANIMFLAG, false);
        m_Animator.speed = 2;
    }

    void OnUpdateChangeDirection()
    {
        // UpdateRotation returns false once facing the knight within Mathf.Epsilon degrees, and
        // the charge then resumes.
        if (!UpdateRotation(CombatManager.Instance.GetControlledKnight().transform.position, m_SparkkChargeData.m_ChangeDirectionRotationSpeed))
        {
            m_StateMachine.SetState(eSparkkChargeState.Loop);
        }
    }

    void OnExitChangeDirection()
    {
        m_Animator.SetBool(CHANGE_DIRECTION_RIGHT_ANIMFLAG, false);
        m_Animator.SetBool(CHANGE_DIRECTION_LEFT_ANIMFLAG, false);
        m_Animator.SetBool(CHANGE_DIRECTION_DONE_ANIMFLAG, true);
        m_Animator.speed = 1;

    }

    //use cross product to determine if the target is right or left of the "circle"
    bool IsTargetOnRight(Vector3 aForward, Vector3 aTargetDirection, Vector3 aUpVector)
    {        
        // Example: forward (0,0,1) and target direction (1,0,0) give a cross product (0,1,0); its
        // dot with up (0,1,0) is 1, so right. A target at (-1,0,0) gives -1, so left.
        return (Vector3.Dot(Vector3.Cross(aForward, aTargetDirection), aUpVector) > 0f);
    }

    /// <summary>
    /// JestroSpellCast stays set after Out until OnJestroWalkbackCommandEnd or KillSparkkCharge
    /// clears it.
    /// </summary>
    void OnEnterOut()
    {
        m_Animator.SetBool("SparkkChargeOut", true);
        m_Animator.SetBool("JestroSpellCast", true);
    }

    void OnUpdateOut()
    {
    }

    void OnExitOut()
    {
        m_Animator.SetBool("SparkkChargeOut", false);
    }

    public void OnJestroWalkbackCommandEnd()
    {
        m_Animator.SetBool("JestroSpellCast", false);
    }

    /// <summary>
    /// Ends the empowered FX and the trail, then starts the trail's wave.
    /// </summary>
    void OnEnterWalkBack()
    {
        m_Animator.SetBool("SparkkChargeWalkBack", true);
        RemoveEmpoweredFX();
        m_SeaDragonTrail.StopTrail();
        m_SeaDragonTrail.StartWave();
        GameAudioManager.Instance.Play2DSound(SPARKK_JESTRO_CALLBACK_SFX, 1f, 0f);
    }

    /// <summary>
    /// Moves along forward every frame; GotoCombatZoneCenter steers toward the center until it is
    /// reached, after which GotoOriginalPosition steers toward the hinge joint.
    /// </summary>
    void OnUpdateWalkBack()
    {
        MoveForwards(m_SparkkChargeData.m_SparkkWalkbackSpeed);

        if (GotoCombatZoneCenter())
        {
            GotoOriginalPosition();
        }
    }

    /// <summary>
    /// Hooks back before the vehicle is told the charge ended.
    /// </summary>
    void OnExitWalkBack()
    {
        m_Animator.SetBool("SparkkChargeWalkBack", false);
        HookSparkk();
        m_JestroVehicle.OnSparkkChargeEnd();
    }
    /// <summary>
    /// Stops and freezes the body, restores the stored pose, returns the root joint to this
    /// object's parent, then copies the joint's local pose onto this transform so both coincide.
    /// </summary>
    void HookSparkk()
    {
        StopMoving();       
        RigidbodyPostionConstraints(true);
        transform.position = m_OriginalPosition;
        transform.rotation = m_OriginalRotation;
        m_SparkkRootJoint.SetParent(transform.parent);
        transform.localPosition = m_SparkkRootJoint.localPosition;
        transform.localRotation = m_SparkkRootJoint.localRotation;
        m_SparkkHooked = true;
    }

    /// <summary>
    /// On the frame the bounds first contain the center, it sets the flag, starts the dissolve with
    /// the spawn teleport as callback and still returns false. Later calls return true at once
    /// without steering.
    /// </summary>
    bool GotoCombatZoneCenter()
    {
        if (m_ReachedCombatZoneCenter)
        {
            return true;
        }

        LookAt(m_CombatZoneCenter);
        
        if (m_SparkkDistanceCollider.bounds.Contains(m_CombatZoneCenter))
        {            
            m_ReachedCombatZoneCenter = true;
            m_JestroVehicle.DissolveAndCallback(TeleportJestroVehicleToSpawn, true, true);
        }
        

        return false;
    }

    /// <summary>
    /// Touching the hinge joint ends WalkBack by entering Idle.
    /// </summary>
    void GotoOriginalPosition()
    {
        LookAt(m_HingeJoint.transform.position);

        if (m_HingeJointCollisionSampler.IsCollidingWith(m_HingeJoint))
        {
            m_StateMachine.SetState(eSparkkChargeState.Idle);
        }
    }

    /// <summary>
    /// Data is stored before entering In because entering In plays the empowered FX from
    /// m_SparkkChargeData; the combat zone center is read once here for the whole charge.
    /// </summary>
    public void StartSparkkCharge(SparkkChargeData aSparkkChargeData, HitData aChargeHitData, HitData aWaveHitData)
    {
        m_CombatZoneCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        m_ReachedCombatZoneCenter = false;
        m_SparkkHooked = true;
        m_NumberOfChangeDirection = 0;
        m_SparkkChargeHitData = aChargeHitData;
        m_SparkkChargeSeaDragonWaveHitData = aWaveHitData;
        m_SparkkChargeData = aSparkkChargeData;
        m_StateMachine.SetState(eSparkkChargeState.In);
    }

    /// <summary>
    /// OnInEnd and OnOutEnd are the outside triggers for the In to Loop and Out to WalkBack
    /// transitions.
    /// </summary>
    public void OnInEnd()
    {
        m_StateMachine.SetState(eSparkkChargeState.Loop);
    }

    public void OnOutEnd()
    {
        m_StateMachine.SetState(eSparkkChargeState.WalkBack);
    }

    /// <summary>
    /// Resets from any state: clears the trail, timers, counters and every animator flag and enters
    /// Idle. It checks the hook flag only after that state change, so hooking is skipped if it has
    /// already happened.
    /// </summary>
    public void KillSparkkCharge()
    {
        if (m_SeaDragonTrail != null)
        {
            m_SeaDragonTrail.Kill();
            m_SeaDragonTrail = null;
        }

        m_ChargeHitKnightTimer = 0f;
        m_ChargeHitEnemyTimer = 0f;
        m_KnightHit = false;
        m_EnemyHit = false;

        m_ReachedCombatZoneCenter = false;
        m_NumberOfChangeDirection = 0;

        m_Animator.SetBool("SparkkChargeIn", false);
        m_Animator.SetBool("SparkkChargeLoop", false);
        m_Animator.SetBool("SparkkChargeOut", false);
        m_Animator.SetBool("SparkkChargeWalkBack", false);
        m_Animator.SetBool("SparkkChargeInProgress", false);
        m_Animator.SetBool("JestroSpellCast", false);
        m_Animator.SetBool(CHANGE_DIRECTION_RIGHT_ANIMFLAG, false);
        m_Animator.SetBool(CHANGE_DIRECTION_LEFT_ANIMFLAG, false);
        m_Animator.SetBool(CHANGE_DIRECTION_DONE_ANIMFLAG, true);
        m_StateMachine.SetState(eSparkkChargeState.Idle);
        if (!m_SparkkHooked)
        {
            HookSparkk();
        }
        //stop walk loop sfx
        GameAudioManager.Instance.StopSound(SPARKK_CHARGE_WALK_LOOP_SFX);
    }

    void LookAtKnight()
    {
        LookAt(CombatManager.Instance.GetControlledKnight().transform.position);
    }

    void LookAt(Vector3 aPositon)
    {
        // Zeroing y keeps the facing level; a target offset of (3, 5, 4) gives a forward along (3,
        // 0, 4).
        Vector3 horizontalTargetDirection = aPositon - transform.position;
        //ignore vertical direction
        horizontalTargetDirection.y = 0;
        transform.forward = horizontalTargetDirection;
    }

    /// <summary>
    /// Turns at most aSpeed degrees per second; 500 with a 0.02 s frame allows 10 degrees, so a 90
    /// degree turn takes 9 frames. Returns true while still turning.
    /// </summary>
    bool UpdateRotation(Vector3 Destination, float aSpeed)
    {
        Quaternion DestinationRotation = Quaternion.LookRotation(Destination - transform.position);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, DestinationRotation, aSpeed * Time.deltaTime);
        return (Quaternion.Angle(transform.rotation, DestinationRotation) > Mathf.Epsilon);
    }

    /// <summary>
    /// Only the horizontal facing counts, and the rigidbody's existing vertical velocity is kept.
    /// Example: speed 1000 times a fixed step of 0.02 gives 20 units per second.
    /// </summary>
    void MoveForwards(float aSpeed)
    {
        Vector3 direction = transform.forward;
        direction.y = 0;
        direction.Normalize();

        Vector3 velocity = direction * aSpeed * Time.fixedDeltaTime;
        velocity.y = m_Rigidbody.velocity.y;

        m_Rigidbody.velocity = velocity;
    }

    void StopMoving()
    {
        m_Rigidbody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Rotation stays frozen either way; hooked also freezes position, while unhooked lets velocity
    /// move the body.
    /// </summary>
    void RigidbodyPostionConstraints(bool aFreeze)
    {
        if (aFreeze)
        {
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ
                | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
        }
        else
        {
            m_Rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }
    }

    /// <summary>
    /// Saves and restores this transform's world position around the teleport, so it stays put even
    /// if the teleport carries it along with the vehicle.
    /// </summary>
    void TeleportJestroVehicleToSpawn()
    {
        Vector3 position = transform.position;
        m_JestroVehicle.TeleportVehicleToSpawn();
        transform.position = position;
    }
    void TeleportJestroVehicleToPlatform()
    {
        Vector3 position = transform.position;
        m_JestroVehicle.TeleportVehicleToPlatform();
        transform.position = position;
    }

    void SetOriginalValues()
    {
        m_OriginalPosition = transform.position;
        m_OriginalRotation = transform.rotation;
    }
    /// <summary>
    /// Clears any previous anticipation FX first so re-entering Loop does not stack them; the new
    /// one is aimed at the knight and parented here to follow the charge.
    /// </summary>
    void ShowAnticipation()
    {
        RemoveAnticipation();

        m_AnticipationFX = MonoSingleton<FXManager>.Instance.PlayFX(
            m_SparkkChargeData.m_AnticipationFXRData,
            transform.position,
            CombatManager.Instance.GetControlledKnight().transform.position - transform.position,
            0f,
            "CombatSpecific",
            -1f,
            false,
            false
        );

        m_AnticipationFX.transform.SetParent(transform);
    }

    void RemoveAnticipation()
    {
        if (m_AnticipationFX != null)
        {
            m_AnticipationFX.AddToPool();
            m_AnticipationFX = null;
        }
    }

    void StartSeaDragon()
    {
        if (m_SeaDragonTrail == null)
        {
            m_SeaDragonTrail = gameObject.AddComponent<SparkkChargeSeaDragonTrail>();
        }

        // Init runs every charge with that charge's sea dragon data and wave hit data.
        m_SeaDragonTrail.Init(m_SparkkChargeData.m_SeaDragonData, m_JestroVehicle, m_SparkkChargeSeaDragonWaveHitData);
    }

    /// <summary>
    /// Same replace-then-parent pattern as the anticipation FX, with no direction.
    /// </summary>
    void AddEmpoweredFX()
    {
        RemoveEmpoweredFX();

        m_EmpoweredSparkkFX = MonoSingleton<FXManager>.Instance.PlayFX(
            m_SparkkChargeData.m_EmpoweredSparkkFXRData,
            transform.position,
            Vector3.zero,
            0f,
            "CombatSpecific",
            -1f,
            false,
            false
        );

        m_EmpoweredSparkkFX.transform.SetParent(transform);
    }

    void RemoveEmpoweredFX()
    {
        if (m_EmpoweredSparkkFX == null)
        {
            return;
        }

        m_EmpoweredSparkkFX.AddToPool();
        m_EmpoweredSparkkFX = null;
    }

    /// <summary>
    /// Overwrites the height with the combat zone center's y each LateUpdate while unhooked,
    /// whatever vertical motion physics produced.
    /// </summary>
    public void KeepSparkkAtGroundLevel()
    {
        Vector3 sparkkPosition = transform.position;
        sparkkPosition.y = m_CombatZoneCenter.y;
        transform.position = sparkkPosition;
    }

    /// <summary>
    /// Keeps the root joint at this transform's origin while unhooked.
    /// </summary>
    public void SparkkJointPositionHack()
    {
        m_SparkkRootJoint.localPosition = Vector3.zero;
    }
}
