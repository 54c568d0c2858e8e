/*
 * Drives a vehicle boss through a state machine of four attacks, an exhausted pause, off-screen
 * exits and re-entries, and HP-based phase changes. SetupEnemy reads the data asset and builds the
 * reusable exhaust effects and hit data. While idle, OnUpdateIdle first compares HP with the
 * current phase threshold and otherwise ticks the cooldowns of the attacks allowed in that phase,
 * which request a state through m_NextState. Attacks end through coroutines, externally invoked
 * event methods or destination-reached callbacks, most of them leading through EXHAUSTED,
 * GET_OUT_SCREEN and GET_IN_SCREEN back to idle. CancelAttackForCutscene stops coroutines and
 * returns every tracked effect and mine.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using BelmeZa.Extension.Unity;
using UnityEngine;

/// <summary>
/// The private *Event methods have no caller inside this class; they are named or grouped as
/// animation events, and they advance the seismic slam and firewall cycles.
/// </summary>
public class MoldronVehicle : BossController
{
    protected MoldronVehicleVisualReference m_VisualReference;
    protected MoldronVehicleData			m_Data;
    /// <summary>
    /// Pending state chosen by the condition checks or by OnRushDone; COUNT is the sentinel for
    /// "nothing pending", set in SetupEnemy and after each consumption.
    /// </summary>
    private MOLDRON_VEHICLE_STATE			m_NextState;

    // Cooldowns
    private float m_RushCooldown;
    /// <summary>
    /// Unlike the other cooldowns, this one keeps decreasing below zero while the target is out of
    /// range, and it fires only once strictly negative.
    /// </summary>
    private float m_SeismicSlamCooldown;
    /// <summary>
    /// Shared by seismic slam and firewalls: reset on entering either state, and the second
    /// finished attack sends the boss to EXHAUSTED.
    /// </summary>
    private int   m_NbAttacksDone;
    private float m_FirewallsCooldown;
    private float m_MineSalvoCooldown;

    // Mine salvo 
    private float m_MineTimer;

    // FX
    private PlayingFX m_ExhaustSmokeFX;
    /// <summary>
    /// The two persistent exhaust effects are created once in SetupEnemy, parented to the exhaust
    /// transform and then only toggled active by SetExhaustType.
    /// </summary>
    private PlayingFX m_ExhaustMineSalvoFX;		
    private PlayingFX m_ExhaustStraightRushFX;
    // Just for cleanup
    private PlayingFX m_FatigueOverHeadFX;
    private PlayingFX m_StraightRushAttackFX;
    private PlayingFX m_PhaseChangeFX;
    private PlayingFX m_ImpactAttackFX;

	/// <summary>
	/// Holds seismic slam effects whose damage window is still open; WaitSeismicSlamActivation
	/// removes each one when its window ends, and the cutscene cancel stops whatever remains.
	/// </summary>
	private List<PlayingFX>				m_SeismicSlamFXList = new List<PlayingFX> ();
	private List<PlayingFX>				m_FirewallFXList = new List<PlayingFX> ();

	// Mines 
	private int 						m_MineCounter;
	/// <summary>
	/// Mines leave this list when they report their explosion through OnMineExploded; any still
	/// here are killed by CancelAttackForCutscene.
	/// </summary>
	private List<MoldronVehicleMine>    m_LaunchedMines = new List<MoldronVehicleMine> ();

	// Damages
    private int							m_RushDamage;
	private int 						m_SeismicSlamDamage;
	private int 						m_GreatWallsDamage;		
	private int 						m_MineSalvoDamage;


    /* MECANIC VARIABLES */
    // Constant
    private Vector3 m_CombatCenter;
    private const float SEISMIC_SLAM_ACTIVATION_TIME = 1.37f;
    /// <summary>
    /// In CollisionStart, objects with this tag do not end a rush unless they are also on the
    /// ARENA_LIMIT layer.
    /// </summary>
    private const string CAMERA_WALLS_TAG = "MainCamera";

    // Movement
    private Vector3 m_Destination;
    private Rigidbody m_Body;

    /* ANIMATIONS */
    // Bool
    private const string ROTATING_RIGHT_BOOL = "IsRotatingRight";
    private const string ROTATING_LEFT_BOOL = "IsRotatingLeft";
    private const string EXHAUSTED_BOOL = "IsExhausted";

    // Triggers
    private const string RUSH_ANIMATION = "Rush";
    private const string MINE_SALVO_ANIMATION = "MineSalvo";
    private const string SEISMIC_SLAM_ANIMATION = "SeismicSlam";
    private const string FIREWALL_ANIMATION = "Firewall";
    private const string GREAT_WALLS_ANIMATION = "GreatWalls";
    private const string CATAPULT_RIGHT_ANIMATION = "CatapultRight";
    private const string CATAPULT_LEFT_ANIMATION = "CatapultLeft";
    private const string CHANGE_PHASE_ANIMATION = "PhaseChange";
    private const string MOLDRON_DEATH = "KO";

    // Bool
    private const string MOVING_SLOW_ANIM = "IsMovingSlow";
    private const string MOVING_FAST_ANIM = "IsMovingFast";

    // Speed
    private bool m_IsRushing;

    /// <summary>
    /// Guards OnUpdateKO so the burn coroutine starts only once per KO; reset in OnEnterKO.
    /// </summary>
    private bool m_DeathBurnStarted;

    // For script animation 
    public enum EExhaustType
    {
        EXHAUST_MINE_SALVO,
        EXHAUST_STRAIGHT_RUSH,
        EXHAUST_SMOKE,
        EXHAUST_NONE
    }

    public enum EWheelsMovementType
    {
        ROTATING_LEFT,
        ROTATING_RIGHT,
        SLOW_FORWARD,
        FAST_FORWARD,
        IDLE,
        EXHAUSTED
    }

    private HitData m_MineHitData;
    private HitData m_MineAutoHitData;
    private HitData m_FirewallHitData;
    private HitData m_SeismicSlamHitData;

    // Smoke fade time (in seconds)
    private const float SMOKE_FADE_TIME = 5f;

    // State machine
    public enum MOLDRON_VEHICLE_STATE
    {
        RUSH = 10,
        SEISMIC_SLAM = 11,
        MINE_SALVO = 12,
        FIREWALLS = 13,

        ROTATE_BACK = 14,
        GET_OUT_SCREEN = 15,
        GET_IN_SCREEN = 16,

        EXHAUSTED = 17,
        PHASE_CHANGE = 18,

        /// <summary>
        /// Not a real state: used as the empty value of m_NextState.
        /// </summary>
        COUNT = 19
    }

    /// <summary>
    /// Registers enter, update and exit callbacks per state before the base registration runs;
    /// PHASE_CHANGE needs only OnEnter because it goes idle at once, and the boss starts idle
    /// unless crowd controlled.
    /// </summary>
    protected override void InitStateMachine()
    {
        // Common attacks
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.RUSH, StateMachineGame.TypeActionState.OnEnter, OnEnterStraightRush);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.RUSH, StateMachineGame.TypeActionState.Update, OnUpdateStraightRush);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.SEISMIC_SLAM, StateMachineGame.TypeActionState.OnEnter, OnEnterSeismicSlam);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.SEISMIC_SLAM, StateMachineGame.TypeActionState.Update, OnUpdateSeismicSlam);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.MINE_SALVO, StateMachineGame.TypeActionState.OnEnter, OnEnterMineSalvo);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.MINE_SALVO, StateMachineGame.TypeActionState.Update, OnUpdateMineSalvo);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.FIREWALLS, StateMachineGame.TypeActionState.OnEnter, OnEnterFirewalls);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.FIREWALLS, StateMachineGame.TypeActionState.Update, OnUpdateFirewalls);

        // For appearing / desapearing
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.ROTATE_BACK, StateMachineGame.TypeActionState.OnEnter, OnEnterRotateBack);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.ROTATE_BACK, StateMachineGame.TypeActionState.Update, OnUpdateRotateBack);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.GET_OUT_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGetOutScreen);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.GET_OUT_SCREEN, StateMachineGame.TypeActionState.Update, OnUpdateGetOutScreen);
        // GET_IN_SCREEN is the only state with an exit callback; it restores the targetability and
        // collisions that GET_OUT_SCREEN turns off, whatever way the state is left.
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.GET_IN_SCREEN, StateMachineGame.TypeActionState.OnExit, OnExitGetInScreen);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.GET_IN_SCREEN, StateMachineGame.TypeActionState.OnEnter, OnEnterGetInScreen);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.GET_IN_SCREEN, StateMachineGame.TypeActionState.Update, OnUpdateGetInScreen);

        // Exhausted state
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.EXHAUSTED, StateMachineGame.TypeActionState.OnEnter, OnEnterExhausted);
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.EXHAUSTED, StateMachineGame.TypeActionState.Update, OnUpdateExhausted);

        // Phase Change state
        mStateMachine.AddState(MOLDRON_VEHICLE_STATE.PHASE_CHANGE, StateMachineGame.TypeActionState.OnEnter, OnEnterPhaseChange);

        base.InitStateMachine();

        if (!IsCrowdControlled())
        {
            GoIdle();
        }
    }

    #region BASIC CALLS

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning = false)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);

        // m_Data comes from an "as" cast, so it is null if the enemy data is another type; every
        // later use here assumes it is a MoldronVehicleData.
        m_Body = GetComponent<Rigidbody>();
        m_VisualReference = GetComponent<MoldronVehicleVisualReference>();
        m_Data = GetEnemyData() as MoldronVehicleData;
        m_NextState = MOLDRON_VEHICLE_STATE.COUNT;

        // SOUND
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_Idle_SFX", transform);

        // FX
        // Mine salvo 
        m_ExhaustMineSalvoFX = MonoSingleton<FXManager>.Instance.PlayFX(
            m_Data.m_ExhaustMineSalvoData, 
            m_VisualReference.m_ExhaustTransform.position, 
            Quaternion.identity.eulerAngles, 0, "CombatSpecific", -1f, false);

        // Parenting makes the effect follow the exhaust; it stays inactive until SetExhaustType
        // enables it.
        m_ExhaustMineSalvoFX.transform.parent = m_VisualReference.m_ExhaustTransform;
        m_ExhaustMineSalvoFX.transform.localRotation = Quaternion.identity;
        m_ExhaustMineSalvoFX.gameObject.SetActive(false);

        // Straight rush
        m_ExhaustStraightRushFX = MonoSingleton<FXManager>.Instance.PlayFX(
            m_Data.m_ExhaustStraightRush,
            m_VisualReference.m_ExhaustTransform.position,
            Quaternion.identity.eulerAngles, 0, "CombatSpecific");

        m_ExhaustStraightRushFX.transform.parent = m_VisualReference.m_ExhaustTransform;
        m_ExhaustStraightRushFX.transform.localRotation = Quaternion.identity;
        m_ExhaustStraightRushFX.gameObject.SetActive(false);

        // Cooldown at the start
        m_MineHitData = new HitData(m_MineSalvoDamage, this);
        // Self-damage of a mine is a share of max HP, truncated to int: MaxHP 5000 with
        // m_AutoDamagePercentage 0.033 gives 165.
        m_MineAutoHitData = new HitData((int)(MaxHP * m_Data.m_MineSalvoData.m_AutoDamagePercentage), this);
        m_FirewallHitData = new HitData(m_GreatWallsDamage, this);
        m_SeismicSlamHitData = new HitData(m_SeismicSlamDamage, this);
        // Starting cooldowns are near zero, so the first attacks become available within the first
        // idle frames.
        ResetAllCooldowns();
    }

    /// <summary>
    /// Reads per-attack damage from the enemy stat table under fixed string keys.
    /// </summary>
    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();

        m_RushDamage = GetEnemyStat("StraightRushDmg");
        m_GreatWallsDamage = GetEnemyStat("GreatWallsDmg");
        m_SeismicSlamDamage = GetEnemyStat("SeismicSlamDmg");
        m_MineSalvoDamage = GetEnemyStat("MineSalvoDmg");
    }

    protected override void CancelAttackForCutscene()
    {
        // Coroutines are stopped first so no waiting slam, firewall or rush step resumes on
        // effects that are pooled below.
        StopAllCoroutines();

        // Seismic slam
        for (int i = 0; i < m_SeismicSlamFXList.Count; i++)
        {
            // Slam effects are stopped, pooled and nulled one by one; the list is then emptied in
            // one call.
            m_SeismicSlamFXList[i].GetComponent<MoldronVehicleFirewall>().StopAttack();
            if (m_SeismicSlamFXList[i] != null)
            {
                m_SeismicSlamFXList[i].AddToPool();
                m_SeismicSlamFXList[i] = null;
            }
        }
        m_SeismicSlamFXList.Clear();

        // Firewall
        for (int i = 0; i < m_FirewallFXList.Count; i++)
        {
            // Firewalls are killed through their component rather than pooled directly.
            MoldronVehicleFirewall l_Firewall = m_FirewallFXList[i].GetComponent<MoldronVehicleFirewall>();
            if (l_Firewall != null) { l_Firewall.Kill(); }
        }
        m_FirewallFXList.Clear();

        for (int i = 0; i < m_LaunchedMines.Count; i++)
        {
            // Kill is called on each mine still in flight, after which the tracking list is
            // emptied.
            m_LaunchedMines[i].Kill();
        }
        m_LaunchedMines.Clear();

        // Overhead
        if (m_FatigueOverHeadFX != null && m_FatigueOverHeadFX.gameObject.activeSelf) { m_FatigueOverHeadFX.AddToPool();}

        // Exhaust
        if (m_ExhaustMineSalvoFX != null) { 
            m_ExhaustMineSalvoFX.AddToPool();
            m_ExhaustMineSalvoFX = null;
        }

        if (m_ExhaustStraightRushFX != null)
        {
            m_ExhaustStraightRushFX.AddToPool();
            m_ExhaustStraightRushFX = null;
        }        
        // The smoke exhaust is pooled only while active, since it may already have run its
        // lifetime.
        if (m_ExhaustSmokeFX != null && m_ExhaustSmokeFX.gameObject.activeSelf)
        {
            m_ExhaustSmokeFX.AddToPool();
            m_ExhaustSmokeFX = null;
        }

        // AttackFX
        if (m_StraightRushAttackFX != null) { m_StraightRushAttackFX.AddToPool(); m_StraightRushAttackFX = null; }

        // PhaseChange
        if (m_PhaseChangeFX != null) { m_PhaseChangeFX.AddToPool(); m_PhaseChangeFX = null; }

        // Impact
        if (m_ImpactAttackFX != null) { m_ImpactAttackFX.AddToPool(); m_ImpactAttackFX = null; }

    }

    protected override void OnUpdateIdle()
    {
        // Base update first; phase changes take priority, so no cooldown ticks on a frame where
        // CheckPhase switches state.
        base.OnUpdateIdle();

        // Needed for the first update
        if (m_Target == null) { return;}

        // State
        if (!CheckPhase())
        {
            UpdateStateCooldowns();
        }
    }

    protected override void OnEnterKO()
    {
        // Wheels go idle and the burn flag is cleared so OnUpdateKO can start the burn once again.
        SetWheelsMovementType(EWheelsMovementType.IDLE);
        m_DeathBurnStarted = false;

        // Remove collision sampler
        m_VisualReference.m_WallsCollisionSampler.OnCollisionStart -= CollisionStart;

        // Removing the collision handler and stopping coroutines keeps an unfinished rush or
        // fail-safe from calling OnRushDone after death.
        StopAllCoroutines();

        mAnimator.SetTrigger(MOLDRON_DEATH);

        MonoSingleton<AudioManager>.Instance.PlaySound(GetEnemyData().Name + "_Death_SFX", transform);

        SpawnBlueprint();
    }

    protected override void OnUpdateKO()
    {
        // Once the KO state passes 9.5 seconds the burn coroutine is started, once.
        if (!m_DeathBurnStarted && mStateMachine.StateTimer >= 9.5f)
        {
            m_DeathBurnStarted = true;
            StartCoroutine(PlayDeathBurnFX(false));
        }
    }

    protected override void OnExitSpawning()
    {
        // Setting combat center
        m_CombatCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;

        // Ignore collision with UI camera walls 
        Collider l_Collider = GetComponent<Collider>();
        Collider[] l_UICameraColiders = MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();
        // Collisions with the camera wall colliders and both combat-camera side colliders are
        // ignored so the vehicle can drive out of the visible area.
        for (int i = 0; i < l_UICameraColiders.Length; i++)
        {
            Physics.IgnoreCollision(l_Collider, l_UICameraColiders[i], true);
        }
        Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), true);
        Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), true);

        // Base exit runs last, after the center and collision setup are in place.
        base.OnExitSpawning();
    }

    #endregion

    #region STATES

    /// <summary>
    /// Straight rush attack
    /// </summary>
    private void OnEnterStraightRush()
    {
        // The cooldown restarts on entry, so it counts from the start of the attack, not from its
        // end.
        ResetRushCooldown();

        SetWheelsMovementType(EWheelsMovementType.IDLE);
        SetExhaustType(EExhaustType.EXHAUST_STRAIGHT_RUSH);
        // While false, OnUpdateStraightRush only turns toward the target during the wind-up.
        m_IsRushing = false;

        // SOUND
        MonoSingleton<AudioManager>.Instance.StopSound("MoldronVehicle_Idle_SFX");
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_RevUp_SFX", transform);

        // The speed bonus added here is removed with the same value in OnRushDone; the two calls
        // must stay paired.
        ChangeGlobalSpeed(m_Data.m_RushData.m_SpeedMultiplierAdded);

        // Started by name; StopAllCoroutines in the cutscene cancel and KO also ends it.
        StartCoroutine("WaitBeforeRush");
    }

    /// <summary>
    /// After the wind-up, fixes the destination on the opposite side, switches to fast wheels,
    /// listens for collisions and starts a 5-second fail-safe.
    /// </summary>
    private IEnumerator WaitBeforeRush()
    {
        yield return new WaitForSeconds(m_Data.m_RushData.m_TimeBeforeRushing);
        m_Destination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, m_CombatCenter);
        SetWheelsMovementType(EWheelsMovementType.FAST_FORWARD);
        // This subscription is removed in OnRushDone and OnEnterKO; each rush adds exactly one.
        m_VisualReference.m_WallsCollisionSampler.OnCollisionStart += CollisionStart;
        m_IsRushing = true;

        // Fail safe 
        StartCoroutine("FailSafeTeleport");
    }

    /// <summary>
    /// If nothing ends the rush within 5 seconds, the rush is treated as not having hit a wall, so
    /// the vehicle is teleported to its destination.
    /// </summary>
    private IEnumerator FailSafeTeleport()
    {
        yield return new WaitForSeconds(5f);
        OnRushDone(false);
    }

    /// <summary>
    /// A knight contact deals rush damage around the knight without stopping the rush; any other
    /// contact ends it, except objects tagged as camera walls that are not on the ARENA_LIMIT
    /// layer.
    /// </summary>
    private void CollisionStart(GameObject aOther)
    {
        if(aOther.layer == LayerConstants.KNIGHT)
        {
            KnightController l_Knight = aOther.GetComponent<KnightController>();
            if (l_Knight != null)
            {
                CreateExplosion(l_Knight.transform.position, m_RushDamage, m_Data.m_BasicDamageRadius, m_Data.m_BasicDamageKnockback);
                m_StraightRushAttackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AttackRData, l_Knight.transform.position, Quaternion.identity.eulerAngles, 2f, "CombatSpecific");

            }
        }
        else if (aOther.tag != CAMERA_WALLS_TAG || aOther.layer == LayerConstants.ARENA_LIMIT)
        {
            OnRushDone(true);
        }
    }

    /// <summary>
    /// Ends a rush either on a wall hit or from the fail-safe, undoing the speed bonus and the
    /// collision subscription in both cases.
    /// </summary>
    private void OnRushDone(bool aHasHitAWall)
    {
        SetWheelsMovementType(EWheelsMovementType.SLOW_FORWARD);

        // Remove collision sampler
        m_VisualReference.m_WallsCollisionSampler.OnCollisionStart -= CollisionStart;

        ChangeGlobalSpeed(-m_Data.m_RushData.m_SpeedMultiplierAdded);
        // SOUND
        MonoSingleton<AudioManager>.Instance.StopSound("Moldron_RevUp_SFX");
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_Idle_SFX", transform);

        if (aHasHitAWall)
        {
            // Align destination pos
            m_Destination.z = transform.position.z;
            LookAtPosition(m_Destination);
            // Stop fail safe 
            StopCoroutine("FailSafeTeleport");
            // Stop Movement
            m_Body.velocity = Vector3.zero;

            // Animation and state
            if (IsVisibleOnCamera())
            {
                BigCamShake();
                m_NextState = MOLDRON_VEHICLE_STATE.GET_OUT_SCREEN;
                ChangeState(MOLDRON_VEHICLE_STATE.EXHAUSTED);
            }
            else
            {
                ChangeState(MOLDRON_VEHICLE_STATE.GET_OUT_SCREEN);
            }
        }
        else
        {
            // Teleport
            transform.position = m_Destination;
            ChangeState(MOLDRON_VEHICLE_STATE.GET_IN_SCREEN);
        }
    }

    private void OnUpdateStraightRush()
    {
        if(m_IsRushing)
        {
            // Move forward
            MoveTowards(transform.position + VisualTransform.transform.forward, false, true);
        }
        else
        {
            // Rotate towards target to align with the middle of the arena
            RotateTowardsPosition(m_Target.transform.position, m_Data.m_RushData.m_AngularSpeed);
        }
    }

    /// <summary>
    /// Counts down while positive and, once at or below zero, requests RUSH every idle frame until
    /// the state changes.
    /// </summary>
    private void StraightRushConditions()
    {
        if(m_RushCooldown > 0)
        {
            m_RushCooldown -= Time.deltaTime;
        }
        else
        {
            m_NextState = MOLDRON_VEHICLE_STATE.RUSH;
        }
    }

    private void OnEnterSeismicSlam()
    {
        ResetSeismicSlamCooldown();
        SetWheelsMovementType(EWheelsMovementType.IDLE);
        // The counter restarts and the first slam animation is triggered 1.5 seconds after entry.
        m_NbAttacksDone = 0;

        // Start fx and coroutines
        StartCoroutine(WaitNextSlam());
    }

    private void OnUpdateSeismicSlam()
    {
        // Rotate towards my target
        RotateTowardsPosition(m_Target.transform.position, m_Data.m_SeismicSlamData.m_VehicleAngularSpeed);
    }

    /// <summary>
    /// Deals an impact one unit ahead, spawns the tracked slam effect facing forward and schedules
    /// its damage window.
    /// </summary>
    private void SeismicSlamLaunchedEvent()
    {
        PlayImpactFX(transform.position + VisualTransform.transform.forward);

        PlayingFX l_SeismicSlamFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SeismicSlamData.m_ImpactRData, transform.position,
            VisualTransform.transform.forward, 10f, "CombatSpecific", SEISMIC_SLAM_ACTIVATION_TIME +  m_Data.m_SeismicSlamData.m_DamageDuration);
        m_SeismicSlamFXList.Add(l_SeismicSlamFX);

        // SOUND
        MonoSingleton<AudioManager>.Instance.PlaySound("Moldron_SeismicSlam_SFX", transform);

        SmallCamShake();
        StartCoroutine(WaitSeismicSlamActivation(l_SeismicSlamFX));
    }

    private void SeismicSlamFinishedEvent()
    {
        // Two slams per visit: the first finish starts another 1.5-second wait, the second
        // (counter 2) goes to EXHAUSTED.
        m_NbAttacksDone++;
        if (m_NbAttacksDone >= 2)
        {
            ChangeState(MOLDRON_VEHICLE_STATE.EXHAUSTED);
        }
        else
        {
            StartCoroutine(WaitNextSlam());
        }
    }

    private IEnumerator WaitNextSlam()
    {
        yield return new WaitForSeconds(1.5f);
        mAnimator.SetTrigger (SEISMIC_SLAM_ANIMATION);
    }

    /// <summary>
    /// Damage starts after m_DamageDelay and lasts m_DamageDuration, using the firewall component
    /// on the slam effect with the slam hit data.
    /// </summary>
    private IEnumerator WaitSeismicSlamActivation(PlayingFX aSeismicSlam)
    {
        yield return new WaitForSeconds(m_Data.m_SeismicSlamData.m_DamageDelay);

        MoldronVehicleFirewall l_Firewall = aSeismicSlam.GetComponent<MoldronVehicleFirewall>();
        l_Firewall.Init(m_SeismicSlamHitData, this);

        yield return new WaitForSeconds(m_Data.m_SeismicSlamData.m_DamageDuration);

        l_Firewall.StopAttack();
        m_SeismicSlamFXList.Remove(aSeismicSlam);
    }

    private void SeismicSlamConditions()
    {
        float l_Distance = Vector3.Distance(m_Target.transform.position, transform.position);

        // Requires a strictly negative cooldown and a target closer than 15 units; with the
        // starting cooldown of 0, the first frame only moves it below zero.
        if (m_SeismicSlamCooldown < 0f && l_Distance < 15f)
        {
            m_NextState = MOLDRON_VEHICLE_STATE.SEISMIC_SLAM;
        }
        else
        {
            m_SeismicSlamCooldown -= Time.deltaTime;
        }
    }

    private void OnEnterMineSalvo()
    {
        ResetMineSalvoCooldown();
        m_IsRushing = false;

        SetWheelsMovementType(EWheelsMovementType.SLOW_FORWARD);
        SetExhaustType(EExhaustType.EXHAUST_MINE_SALVO);

        // Computed on entry and again after the delay, from the position at that later time.
        m_Destination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, m_CombatCenter);
        m_MineTimer = 0f;
        m_MineCounter = 0;

        // Start behavior
        StartCoroutine(MineSalvoDelay());
    }

    /// <summary>
    /// Waits m_DelayBeforeRushing, then starts driving across; arrival is handled by
    /// DestinationReachedMineEvent.
    /// </summary>
    private IEnumerator MineSalvoDelay()
    {
        yield return new WaitForSeconds(m_Data.m_MineSalvoData.m_DelayBeforeRushing);

        SetWheelsMovementType(EWheelsMovementType.SLOW_FORWARD);
        m_Destination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, m_CombatCenter);
        OnDestinationReached += DestinationReachedMineEvent;
        m_IsRushing = true;
    }

    private void DestinationReachedMineEvent()
    {
        // The handler unsubscribes itself so it fires once per salvo.
        OnDestinationReached -= DestinationReachedMineEvent;

        ChangeState(MOLDRON_VEHICLE_STATE.GET_IN_SCREEN);

    }

    private void OnUpdateMineSalvo()
    {
        if(m_IsRushing)
        {
            // Move to the other side of the screen 
            MoveTowards(m_Destination, false, true);

            // Launch a mine every delta time
            m_MineTimer += Time.deltaTime;
            // With m_DelayBetweenMines 0.5 and m_MaxMines 6, a mine leaves on the first frame the
            // timer exceeds 0.5, the timer restarts at 0, and after six mines the rest of the
            // drive launches none.
            if(m_MineCounter < m_Data.m_MineSalvoData.m_MaxMines && m_MineTimer > m_Data.m_MineSalvoData.m_DelayBetweenMines)
            {
                m_MineTimer = 0f;
                m_MineCounter++;

                LaunchMine();
            }
        }
    }

    private void LaunchMine()
    {
        // SOUND
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_MineLaunch_SFX", transform);

        Transform l_Launcher;
        // Catapult animation
        if (m_MineCounter % 2 == 0) {
            mAnimator.SetTrigger(CATAPULT_RIGHT_ANIMATION);
            l_Launcher = m_VisualReference.m_MineLauncher1;
        }
        else
        {
            mAnimator.SetTrigger(CATAPULT_LEFT_ANIMATION);
            l_Launcher = m_VisualReference.m_MineLauncher2;
        }


        PlayingFX l_MineFX = MonoSingleton<FXManager>.Instance.PlayFX(
            m_Data.m_MineSalvoData.m_MineFX, l_Launcher.position, Vector3.zero, 0f, "CombatSpecific");

        MoldronVehicleMine l_Mine = l_MineFX.GetComponent<MoldronVehicleMine>();
        // The Vector3 argument varies its z randomly per mine; float Random.Range includes both 0
        // and 8.
        l_Mine.Init(
            m_MineHitData, m_MineAutoHitData, m_Data.m_MineSalvoData.m_ExplosionDelay, m_Data.m_MineSalvoData.m_DetonationDelay, 
            m_Data.m_MineSalvoData.m_Radius, m_Data.m_AttackRData, new Vector3(0f, 15f, Random.Range(0f, 8f)), true);
        // Subscribing lets the boss drop the mine from m_LaunchedMines when it explodes.
        l_Mine.MineExploded += OnMineExploded;
        m_LaunchedMines.Add(l_Mine);
    }

    private void OnMineExploded(MoldronVehicleMine aMine)
    {
        aMine.MineExploded -= OnMineExploded;
        // SOUND
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_MineExplode_SFX", transform);
        // IndexOf guards against a mine no longer tracked, such as after the list was cleared.
        int l_MineIndex = m_LaunchedMines.IndexOf(aMine);
        if (l_MineIndex != -1) { m_LaunchedMines.RemoveAt(l_MineIndex); }
    }

    private void MineSalvoConditions()
    {
        if (m_MineSalvoCooldown > 0.0f)
        {
            m_MineSalvoCooldown -= Time.deltaTime;
        }
        else
        {
            m_NextState = MOLDRON_VEHICLE_STATE.MINE_SALVO;
        }
    }

    private void OnEnterFirewalls()
    {
        ResetFirewallsCooldown();

        // Drives to the combat center first; OnFirewallDestReached then stops and starts the
        // firing cycle.
        m_Destination = m_CombatCenter;
        m_NbAttacksDone = 0;
        m_IsRushing = true;

        SetWheelsMovementType(EWheelsMovementType.SLOW_FORWARD);
        OnDestinationReached += OnFirewallDestReached;

    }

    private void OnFirewallDestReached()
    {
        SetWheelsMovementType(EWheelsMovementType.IDLE);
        OnDestinationReached -= OnFirewallDestReached;
        StartCoroutine(WaitNextFirewall());
        // With rushing off, OnUpdateFirewalls turns toward the target instead of moving.
        m_IsRushing = false;
    }

    private void OnUpdateFirewalls()
    {
        if (m_IsRushing)
        {
            MoveTowards(m_Destination, false, true);
        }
        else
        {
            // Rotate towards my target
            RotateTowardsPosition(m_Target.transform.position, m_Data.m_GreatWallsData.m_VehicleAngularSpeed);
        }
    }

    private void FirewallSlamLaunchedEvent()
    {
        // Three walls leave the same point; PlayFirewallFX doubles each delta, so they fan out at
        // -40, +40 and 0 degrees.
        float l_Angle = 20f;

        PlayFirewallFX(m_VisualReference.m_MiddleImpactPos, -Mathf.Abs(l_Angle));
        PlayFirewallFX(m_VisualReference.m_MiddleImpactPos, Mathf.Abs(l_Angle));
        PlayFirewallFX(m_VisualReference.m_MiddleImpactPos, 0);

        // SOUND
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_FlameThrower_SFX", transform);

        SmallCamShake();
    }

    private void PlayFirewallFX(Transform aTransform, float aAngleDelta)
    {
        PlayImpactFX(aTransform.position);

        PlayingFX l_SeismicSlam = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_GreatWallsData.m_FirewallFX, aTransform.position,
            aTransform.forward, 0, "CombatSpecific");
        // Rotation is about the world up axis, applied after the effect is spawned facing the
        // impact transform's forward.
        l_SeismicSlam.transform.Rotate(Vector3.up, aAngleDelta * 2f);
        m_FirewallFXList.Add(l_SeismicSlam);

        StartCoroutine(WaitFirewallActivation(l_SeismicSlam));
    }

    private void FirewallFinishedEvent()
    {
        // Same two-volley count as the seismic slam: the second finish goes to EXHAUSTED.
        m_NbAttacksDone++;
        if (m_NbAttacksDone >= 2)
        {
            ChangeState(MOLDRON_VEHICLE_STATE.EXHAUSTED);
        }
        else
        {
            StartCoroutine(WaitNextFirewall());
        }
    }

    private IEnumerator WaitNextFirewall()
    {
        yield return new WaitForSeconds(1.5f);
        mAnimator.SetTrigger(FIREWALL_ANIMATION);
    }

    /// <summary>
    /// Unlike the slam, firewall damage starts immediately and ends after m_DamageDuration; each of
    /// the three walls also stops the flame sound.
    /// </summary>
    private IEnumerator WaitFirewallActivation(PlayingFX aFirewall)
    {
        MoldronVehicleFirewall l_Firewall = aFirewall.GetComponent<MoldronVehicleFirewall>();
        l_Firewall.Init(m_FirewallHitData, this);

        yield return new WaitForSeconds(m_Data.m_GreatWallsData.m_DamageDuration);

        l_Firewall.StopAttack();
        m_FirewallFXList.Remove(aFirewall);

        // SOUND
        MonoSingleton<AudioManager>.Instance.StopSound("MoldronVehicle_FlameThrower_SFX", 1f);
    }

    private void FirewallConditions()
    {
        if (m_FirewallsCooldown > 0.0f)
        {
            m_FirewallsCooldown -= Time.deltaTime;
        }
        else
        {
            m_NextState = MOLDRON_VEHICLE_STATE.FIREWALLS;
        }
    }

    /// <summary>
    /// States for appearing and desapearing
    /// </summary>
    private void OnEnterRotateBack()
    {
        // Destination is the out-of-screen point opposite the combat center; OnUpdateRotateBack
        // turns toward it.
        m_Destination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, m_CombatCenter);
    }

    private void OnUpdateRotateBack()
    {
        // RotateTowardsPosition returns false once within 5 degrees, which starts the exit drive.
        if(!RotateTowardsPosition(m_Destination, m_Data.m_AngularSpeed))
        {
            ChangeState(MOLDRON_VEHICLE_STATE.GET_OUT_SCREEN);
        }
    }

    private void OnEnterGetOutScreen()
    {
        // Collisions and targetability stay off until OnExitGetInScreen restores them.
        m_Body.detectCollisions = false;
        m_IsTargetable = false;

        SetExhaustType(EExhaustType.EXHAUST_NONE);

        SetWheelsMovementType(EWheelsMovementType.SLOW_FORWARD);
        OnDestinationReached += DestinationReachedGetOutEvent;
    }

    private void OnUpdateGetOutScreen()
    {
        MoveTowards(m_Destination, false, true);
    }

    private void DestinationReachedGetOutEvent()
    {
        OnDestinationReached -= DestinationReachedGetOutEvent;
        // OnEnterGetInScreen recomputes this destination after moving z to the combat center.
        m_Destination = CombatEnemyUtil.GetClosestPosInZone(transform.position, m_CombatCenter);

        ChangeState (MOLDRON_VEHICLE_STATE.GET_IN_SCREEN);
    }

    /// <summary>
    /// Moves the vehicle onto the combat center's z line, faces the nearest in-zone point and takes
    /// the first step this frame.
    /// </summary>
    private void OnEnterGetInScreen()
    {
        // Start position
        transform.position = new Vector3(transform.position.x, transform.position.y, m_CombatCenter.z);

        // Align destination pos
        m_Destination = CombatEnemyUtil.GetClosestPosInZone(transform.position, m_CombatCenter);


        LookAtPosition(m_Destination);

        MoveTowards(m_Destination, false, true);

        SetExhaustType(EExhaustType.EXHAUST_NONE);
        OnDestinationReached += DestinationReachedGetBackEvent;
    }

    private void OnUpdateGetInScreen()
    {
        MoveTowards(m_Destination, false, true);
    }

    private void OnExitGetInScreen()
    {
        m_IsTargetable = true;
        m_Body.detectCollisions = true;
    }

    private void DestinationReachedGetBackEvent()
    {
        OnDestinationReached -= DestinationReachedGetBackEvent;
        // Going idle leaves GET_IN_SCREEN, which runs OnExitGetInScreen.
        GoIdle();
    }

    /// <summary>
    /// Exhausted State
    /// </summary>
    private void OnEnterExhausted()
    {
        SetWheelsMovementType(EWheelsMovementType.IDLE);

        SetExhaustType(EExhaustType.EXHAUST_SMOKE);

        // The stun effect is parented to the overhead transform so it follows the vehicle; it is
        // pooled when the rest ends or on cutscene cancel.
        m_FatigueOverHeadFX = MonoSingleton<FXManager>.Instance.PlayFX(
            EFX.STUNNED_FX, m_VisualReference.OverheadTransform.position, Quaternion.identity.eulerAngles, 0f, "CombatGeneric");
        m_FatigueOverHeadFX.transform.SetParent(m_VisualReference.OverheadTransform);       
    }

    private void OnUpdateExhausted()
    {
        // After m_ExhaustedTime, a queued state (GET_OUT_SCREEN from a rush) is taken first,
        // otherwise ROTATE_BACK; the queue is cleared after ChangeState, so a value set during the
        // new state's entry is overwritten.
        if(mStateMachine.StateTimer > m_Data.m_ExhaustedTime)
        {
            SetExhaustType(EExhaustType.EXHAUST_NONE);

            m_FatigueOverHeadFX.AddToPool();
            m_FatigueOverHeadFX = null;

            if (m_NextState != MOLDRON_VEHICLE_STATE.COUNT)
            {
                ChangeState(m_NextState);
                m_NextState = MOLDRON_VEHICLE_STATE.COUNT;
            }
            else
            {
                ChangeState(MOLDRON_VEHICLE_STATE.ROTATE_BACK);
            }
        }
    }

    private bool CheckPhase()
    {
        // The MaxHP check avoids dividing by zero; with mHP 3000 and MaxHP 10000 the ratio 0.3
        // changes phase if the current phase threshold is 0.35.
        if (MaxHP != 0)
        {
            float l_HPPercentage = mHP / (float)MaxHP;
            // m_MinimumPhaseHpPercentage needs an entry for every phase this check can reach.
            if (l_HPPercentage < m_Data.m_MinimumPhaseHpPercentage[m_CurrentPhase])
            {
                // SOUND VO WEAKSPOT
                BelmeZa.MonoSingleton<GameAudioManager>.Instance.PlayVO("MoldronRandomQuote", VOType.SecondaryQueued);
                BelmeZa.MonoSingleton<GameAudioManager>.Instance.PlayKnightRandomQuote();
                ChangeState(MOLDRON_VEHICLE_STATE.PHASE_CHANGE);
                // Returning true tells OnUpdateIdle to skip cooldowns this frame.
                return true;     
            }
        }

        return false;
    }

    private void OnEnterPhaseChange()
    {
        m_CurrentPhase++;
        SwitchPhase();

        // After the increment, a phase of 2 selects m_PhaseChange2FX and any other value selects
        // m_PhaseChange3FX.
        RData l_PhaseFx = m_CurrentPhase == 2 ? m_Data.m_PhaseChange2FX : m_Data.m_PhaseChange3FX;
        m_PhaseChangeFX = MonoSingleton<FXManager>.Instance.PlayFX(l_PhaseFx, m_VisualReference.m_PhaseChangeTransform.position,
            Vector3.zero, 3f, "CombatSpecific");

        // Assigning the parent keeps the world position set at spawn while the effect follows the
        // exhaust from then on.
        m_PhaseChangeFX.transform.parent = m_VisualReference.m_ExhaustTransform;
        m_PhaseChangeFX.transform.localRotation = Quaternion.identity;

        GoIdle();
    }

    #endregion

    /// <summary>
    /// Virtual so subclasses can change the opening cooldowns; rush at 0.01 seconds becomes ready
    /// almost at once.
    /// </summary>
    protected virtual void ResetAllCooldowns()
    {
        m_RushCooldown = 0.01f;
        m_MineSalvoCooldown = 0.1f;
        m_FirewallsCooldown = 0.1f;
        m_SeismicSlamCooldown = 0f;
    }

    private void ResetRushCooldown()
    {
        m_RushCooldown = m_Data.m_RushData.m_Cooldown;
    }
    private void ResetMineSalvoCooldown()
    {
        m_MineSalvoCooldown = m_Data.m_MineSalvoData.m_Cooldown;
    }

    private void ResetFirewallsCooldown()
    {
        m_FirewallsCooldown = m_Data.m_GreatWallsData.m_Cooldown;
    }

    private void ResetSeismicSlamCooldown()
    {
        m_SeismicSlamCooldown = m_Data.m_SeismicSlamData.m_Cooldown;
    }

        #region CONDITIONS

        /// <summary>
        /// Runs only while the target, which must be a KnightController, is alive; phase 0 allows
        /// slam and rush, 1 adds mines, 2 uses rush, firewalls and mines, and other phases tick
        /// nothing.
        /// </summary>
        private void UpdateStateCooldowns()
    {
        if (!(m_Target as KnightController).IsDead())
        {
            switch (m_CurrentPhase)
            {
                case 0:
                    // Later checks overwrite m_NextState, so order sets priority: in phase 0, if
                    // slam and rush are both ready on the same frame, RUSH is taken.
                    SeismicSlamConditions();
                    StraightRushConditions();
                    break;

                case 1:
                    SeismicSlamConditions();
                    StraightRushConditions();
                    MineSalvoConditions();
                    break;

                case 2:
                    StraightRushConditions();
                    FirewallConditions();
                    MineSalvoConditions();
                    break;
                default:

                    break;
            }

            // Then change state
            if (m_NextState != MOLDRON_VEHICLE_STATE.COUNT)
            {
                // The request is consumed and cleared so it is not replayed on the next idle
                // frame.
                ChangeState(m_NextState);
                m_NextState = MOLDRON_VEHICLE_STATE.COUNT;
            }
        }        
    }

    #endregion

    /// <summary>
    /// Starts at the enum's zero value, EXHAUST_MINE_SALVO.
    /// </summary>
    private EExhaustType m_CurrentExhaustType;
    /// <summary>
    /// For script animation
    /// </summary>
    private void SetExhaustType(EExhaustType aType)
    {
        // Check for dupplicates
        if (m_CurrentExhaustType == aType) { return; }
        // Remove current exhaust FX
        if (m_ExhaustMineSalvoFX != null){ m_ExhaustMineSalvoFX.gameObject.SetActive(false); }
        if (m_ExhaustMineSalvoFX != null) { m_ExhaustStraightRushFX.gameObject.SetActive(false); }

        // Persistent exhausts are only toggled; smoke is played anew each time with a lifetime of
        // m_ExhaustedTime plus 5 seconds, so 3 seconds of rest gives 8.
        switch (aType)
        {
            case EExhaustType.EXHAUST_MINE_SALVO:
                {
                    m_ExhaustMineSalvoFX.gameObject.SetActive(true);
                    break;
                }
            case EExhaustType.EXHAUST_STRAIGHT_RUSH:
                {
                    m_ExhaustStraightRushFX.gameObject.SetActive(true);
                    break;
                }
            case EExhaustType.EXHAUST_SMOKE:
                {
                    m_ExhaustSmokeFX = MonoSingleton<FXManager>.Instance.PlayFX(
                        m_Data.m_ExhaustSmoke, m_VisualReference.m_ExhaustTransform.position, m_VisualReference.m_ExhaustTransform.forward,
                        m_Data.m_ExhaustedTime + SMOKE_FADE_TIME, "CombatSpecific", m_Data.m_ExhaustedTime);
                    break;
                }
            case EExhaustType.EXHAUST_NONE:
                break;
            default:
                break;
        }

        m_CurrentExhaustType = aType;
    }

    /// <summary>
    /// Starts at the enum's zero value, ROTATING_LEFT; the early return keeps per-frame calls from
    /// resetting the animator bools.
    /// </summary>
    private EWheelsMovementType m_CurrentWheelsMovementType;
    private void SetWheelsMovementType(EWheelsMovementType aType)
    {
        // Sort neutral anims
        if (m_CurrentWheelsMovementType == aType) { return; }
        // All five bools are cleared before one is set; IDLE leaves them all false.
        mAnimator.SetBool(MOVING_SLOW_ANIM, false);
        mAnimator.SetBool(MOVING_FAST_ANIM, false);
        mAnimator.SetBool(ROTATING_RIGHT_BOOL, false);
        mAnimator.SetBool(ROTATING_LEFT_BOOL, false);
        mAnimator.SetBool(EXHAUSTED_BOOL, false);

        switch (aType)
        {
            case EWheelsMovementType.SLOW_FORWARD:
                {
                    mAnimator.SetBool(MOVING_SLOW_ANIM, true);
                    break;
                }
            case EWheelsMovementType.FAST_FORWARD:
                {
                    mAnimator.SetBool(MOVING_FAST_ANIM, true);
                    break;
                }
            case EWheelsMovementType.ROTATING_LEFT:
                {
                    mAnimator.SetBool(ROTATING_LEFT_BOOL, true);
                    break;
                } 
            case  EWheelsMovementType.ROTATING_RIGHT:
                {
                    mAnimator.SetBool(ROTATING_RIGHT_BOOL, true);
                    break;
                }
            case EWheelsMovementType.EXHAUSTED:
                {
                    mAnimator.SetBool(EXHAUSTED_BOOL, true);
                    break;
                }
            default:
                break;
        }

        m_CurrentWheelsMovementType = aType;
    }
    #region USEFUL METHODS

    private void PlayImpactFX(Vector3 aPosition)
    {
        // Uses the base Damage value with the basic radius and knockback; m_ImpactAttackFX keeps
        // only the latest impact effect.
        CreateExplosion(aPosition, Damage, m_Data.m_BasicDamageRadius, m_Data.m_BasicDamageKnockback);
        m_ImpactAttackFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AttackRData, aPosition, Quaternion.identity.eulerAngles, 2f, "CombatSpecific");

    }

    private void CreateExplosion(Vector3 aPosition, int aDamage, float aRadius, float aKnockback)
    {
        // Only colliders on the knight layer inside the sphere are hit.
        Collider[] colliders = Physics.OverlapSphere(aPosition, aRadius, (int)LayerMaskConstants.KNIGHT);

        for (int i = 0; i < colliders.Length; i++)
        {
            KnightController l_Knight = colliders[i].GetComponent<KnightController>();
            if (l_Knight != null)
            {
                l_Knight.ReceiveHit(new HitData(aDamage, this));

                // Knockback
                Vector3 l_Distance = l_Knight.transform.position - transform.position;
                l_Knight.KnockBack(l_Distance.normalized, aKnockback);
            }
        }
    }

    private void SetInvulnerable(bool aInvulnerable)
    {
        // Switches the layer on the whole child hierarchy between crowd-controlled and enemy.
        if (aInvulnerable)
        {
            this.gameObject.SetLayerOnChildren(LayerConstants.CROWD_CONTROLLED_CHARACTER);
        }
        else
        {
            this.gameObject.SetLayerOnChildren(LayerConstants.ENEMY);
        }
    }

    private void AddGlow(float aDuration, Color aColor)
    {
        // The glow is applied only if a status effect could be added.
        StatusEffect l_StatusEffect = AddStatusEffect<StatusEffect>();
        if (l_StatusEffect != null)
        {
            StatusEffectData l_StatusEffectData = new StatusEffectData
            {
                m_Caster = this,
                m_Color = aColor,
                m_Duration = aDuration
            };

            l_StatusEffect.Init(l_StatusEffectData);
        }
    }

    public void SmallCamShake()
    {
        MonoSingleton<CombatManager>.Instance.AddCameraShake(
            new CamShake((0.3f), (50.0f), (0.97f)));
    }

    public void BigCamShake()
    {
        // Differs from SmallCamShake only in its first two arguments, 0.4 and 90 instead of 0.3
        // and 50.
        MonoSingleton<CombatManager>.Instance.AddCameraShake(
            new CamShake((0.4f), 90.0f, 0.97f));
    }

    private void LookAtPosition(Vector3 aPosition)
    {
        Vector3 l_Distance = aPosition - transform.position;
        // Zeroing y keeps the facing horizontal so only the yaw changes.
        l_Distance.y = 0f;
        VisualTransform.forward = l_Distance;
    }

    // Rotates towards a given position around the y axis, according to aAngularSpeed, false once the rotation is done
    private bool RotateTowardsPosition(Vector3 aPosition, float aAngularSpeed)
    {
        aPosition.y = transform.position.y;
        Quaternion l_FinalRotation = Quaternion.LookRotation((aPosition - transform.position).normalized);

        Quaternion l_CurrentRotation = Quaternion.LookRotation(VisualTransform.forward);
        // Angles are compared as euler y values and wrapped into 0-360: target 30 with current 350
        // gives 40, turning right; target 350 with current 30 gives 320, turning left.
        float l_DeltaAngle = l_FinalRotation.eulerAngles.y - l_CurrentRotation.eulerAngles.y;

        // normalize between 0 and 360 degrees
        if(l_DeltaAngle < 0f) { l_DeltaAngle += 360; }

        // Slerp by deltaTime times speed approaches the target without landing on it, so within 5
        // degrees either side counts as done.
        if (l_DeltaAngle < 5f || l_DeltaAngle> 355f)
        {
            SetWheelsMovementType(EWheelsMovementType.IDLE);
            return false;
        }
        else if(l_DeltaAngle > 0f && l_DeltaAngle < 180)
        {
            VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, l_FinalRotation,
                Time.deltaTime * aAngularSpeed);
            SetWheelsMovementType(EWheelsMovementType.ROTATING_RIGHT);
        }
        else
        {
            VisualTransform.transform.rotation = Quaternion.Slerp(VisualTransform.transform.rotation, l_FinalRotation,
                Time.deltaTime * aAngularSpeed);
            SetWheelsMovementType(EWheelsMovementType.ROTATING_LEFT);
        }

        return true;
    }

    #endregion

    #region ANIMATION EVENTS

    private void RightHammerSlamEvent()
    {
        // Plays the hammer sound at the impact point and deals an impact there.
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_Hammer_SFX", m_VisualReference.m_RightHammerImpacPos);
        PlayImpactFX(m_VisualReference.m_RightHammerImpacPos.position);
    }

    private void LeftHammerSlamEvent()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound("MoldronVehicle_Hammer_SFX", m_VisualReference.m_LeftHammerImpacPos);
        PlayImpactFX(m_VisualReference.m_LeftHammerImpacPos.position);
    }

    private bool IsVisibleOnCamera()
    {
        // True only if every renderer is visible; an empty renderer list also gives true.
        bool l_ResultAll = true;

        for (int i = 0; i < m_VisualReference.RendererList.Count; i++)
        { 	if (!m_VisualReference.RendererList[i].isVisible) 
            { l_ResultAll = false; }
        }

        return l_ResultAll;
    }

    #endregion
}
