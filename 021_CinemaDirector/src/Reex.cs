/*
 * Drives a boss that fights beside a spawned Roog, cycling through a per-phase list of attack
 * states: a BamBam dash, a Brother Football launch off Roog and a Brother Clothesline circle
 * around the combat zone center. Idle spends a cooldown, then SetNextState picks the next attack
 * or the phase change, which leads into the clothesline. The two brother attacks subscribe to
 * Roog's m_GetReady and m_SynchronizeReady events and move on only when Roog raises them, while
 * each update reports progress through Synchronize. Collisions arrive through a CollisionSampler,
 * and hits on Roog are taken from Reex's HP.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Reex : ForbiddenBoss
{
    #region Protected attributes
    /// <summary>
    /// Both are set only in FetchComponents, which runs during SetupEnemy.
    /// </summary>
    protected ReexVisualReference m_VisualReference;
    protected ReexData m_Data;
    public enum REEX_STATE
    {
        REEX_POWER_ACTIVATION = 10,
        REEX_PHASE_CHANGE = 12,
        BAMBAM = 13,
        BROTHER_FOOTBALL = 14,
        BROTHER_CLOTHESLINE = 15
    };
    private const string BAMBAMIN = "BamBamIn";
    private const string BAMBAMOUT = "BamBamOut";
    private const string BROTHERFOOTBALLIN = "BrotherFootballIn";
    private const string BROTHERFOOTBALLOUT = "BrotherFootballOut";
    private const string BROTHERCLOTHESLINE = "BrotherClothesline";
    private const string BAMBAM_SFX = "ReexRoog_Attack_SFX";
    private const string CLOTHESLINE_SFX = "ReexRoog_ElectricCircleLoop_SFX";
    private const string FOOTBALL_ROLL_SFX = "ReexRoog_RollLoop_SFX";
    private const string SPAWNING_SFX = "ReexRoog_Spawning_SFX";
    private AudioObject m_ElectricalLoopSFX;
    private AudioObject m_RollLoop_SFX;
    /// <summary>
    /// -1 makes the first SetNextState pick index 0 of the phase's attack order.
    /// </summary>
    private int m_CurrentAttackIndex = -1;
    private int m_BamBamDamage;
    private int m_BrotherFootballDamage;
    private int m_BrotherClotheslineDamage;
    private int m_MeleeDamage;
    private bool m_BamBamFirstHit;
    /// <summary>
    /// Seconds of idle left before the next attack; each normally chosen attack resets it to 2.
    /// </summary>
    private float m_Cooldown = 2f;
    private Roog m_Roog;
    private PlayingFX m_FXClothesline;
    private PlayingFX m_FXFootballAura;
    /// <summary>
    /// Vector3.zero means no dash is in progress; OnUpdateBamBam stops moving once it is zeroed.
    /// </summary>
    private Vector3 m_BamBamDestination;
    private float m_BamBamTimeout;
    private bool m_Ball;
    private bool m_Bounced;
    private bool m_ClotheslineRotation;
    private bool m_ClotheslineActivated;
    private float m_ClotheslineAngle;
    /// <summary>
    /// Total degrees the clothesline travels, rotations times 360.
    /// </summary>
    private float m_ClotheslineAngleMax;
    /// <summary>
    /// Degrees added on each FixedUpdate step while rotating.
    /// </summary>
    private float m_ClotheslineAngleAccumulator;
    /// <summary>
    /// While true, Update pins Roog to Reex's position.
    /// </summary>
    private bool m_InVsScreen;
    private CollisionSampler m_CollisionSampler;
    /// <summary>
    /// True from entering Brother Football until Roog is ready; a knight touched in that span is
    /// knocked back without damage.
    /// </summary>
    private bool m_IsPathingToBrother;
    #endregion
    #region Protected methods
    protected override void Awake()
    {
        base.Awake();
        // The sampler feeds OnCollisionStart for both the football and the BamBam hit checks;
        // OnDestroy removes the handler.
        m_CollisionSampler = GetComponent<CollisionSampler>();
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
    }

    protected override void Start()
    {
        m_CurrentBossPhase = FORBIDDEN_BOSS_PHASE.PHASE_ONE;
        base.Start();
    }

    protected override void InitStateMachine()
    {
        #region BAMBAM
        mStateMachine.AddState(REEX_STATE.BAMBAM, StateMachineGame.TypeActionState.OnEnter, OnEnterBamBam);
        mStateMachine.AddState(REEX_STATE.BAMBAM, StateMachineGame.TypeActionState.Update, OnUpdateBamBam);
        mStateMachine.AddState(REEX_STATE.BAMBAM, StateMachineGame.TypeActionState.OnExit, OnExitBamBam);
        #endregion
        #region BROTHER FOOTBALL
        mStateMachine.AddState(REEX_STATE.BROTHER_FOOTBALL, StateMachineGame.TypeActionState.OnEnter, OnEnterBrotherFootball);
        mStateMachine.AddState(REEX_STATE.BROTHER_FOOTBALL, StateMachineGame.TypeActionState.Update, OnUpdateBrotherFootball);
        mStateMachine.AddState(REEX_STATE.BROTHER_FOOTBALL, StateMachineGame.TypeActionState.OnExit, OnExitBrotherFootball);
        #endregion
        #region BROTHER_CLOTHESLINE
        mStateMachine.AddState(REEX_STATE.BROTHER_CLOTHESLINE, StateMachineGame.TypeActionState.OnEnter, OnEnterBrotherClothesline);
        // The clothesline runs on FixedUpdate because each step adds an angle sized by
        // Time.fixedDeltaTime.
        mStateMachine.AddState(REEX_STATE.BROTHER_CLOTHESLINE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateBrotherClothesline);
        mStateMachine.AddState(REEX_STATE.BROTHER_CLOTHESLINE, StateMachineGame.TypeActionState.OnExit, OnExitBrotherClothesline);
        #endregion
        base.InitStateMachine();

        // A crowd-controlled boss is left in its current state rather than sent to idle.
        if(!IsCrowdControlled())
            GoIdle();
    }

    protected override void OnDisable()
    {
        // Roog's active state follows Reex's, here and in OnEnable.
        if(m_Roog != null)
            m_Roog.gameObject.SetActive(false);

        base.OnDisable();
    }

    void OnEnable()
    {
        if(m_Roog != null)
            m_Roog.gameObject.SetActive(true);
    }

    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();

        // Once the cooldown is spent, an attack starts only with a living target and outside power
        // activation; otherwise the check repeats each frame with the cooldown left at or below
        // zero.
        if(m_Cooldown <= 0f) {

            if (HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION))
                SetNextState(m_CurrentAttackIndex);
        }
        else {

            LookAtTarget();
            m_Cooldown -= Time.deltaTime;
        }
    }
    bool HasTarget()
    {
        return m_Target != null && !(m_Target as KnightController).IsDead();
    }

    void SetNextState(int aNextState)
    {
        // A pending phase change comes first: the index goes back to -1 so the new phase starts
        // its order at 0, and Roog changes phase too. The cooldown is not reset on this path.
        if(m_PhaseChanging) {

            m_CurrentAttackIndex = -1;
            ChangeState(FORBIDDEN_BOSS_STATE.PHASE_CHANGE);
            m_Roog.PhaseChangeManual();
        }
        else {

            // The index wraps: with an order of 3 entries, -1 gives 0, 0 gives 1 and 2 wraps back
            // to 0. The state entered is the entry at that index for the current phase.
            m_CurrentAttackIndex = aNextState + 1 >= m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : aNextState + 1;
            ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex]);
            m_Cooldown = 2f;
        }
    }

    protected override void PhaseChange()
    {
        // The phase change ends by entering the clothesline and clearing the pending flag, so
        // SetNextState resumes normal attacks.
        ChangeState(REEX_STATE.BROTHER_CLOTHESLINE);
        m_PhaseChanging = false;
    }

    protected override void OnEnterKO() {

        mAnimator.SetTrigger("KO");
        // Cancelling clears both tracked FX, kills all enemies through the CombatManager and stops
        // both audio loops before the base KO handling.
        CancelAttackForCutscene();

        base.OnEnterKO();
    }

    protected override void CancelAttackForCutscene() {

        if(m_FXClothesline != null) {

            m_FXClothesline.AddToPool();
            m_FXClothesline = null;
        }
        if(m_FXFootballAura != null) {

            m_FXFootballAura.AddToPool();
            m_FXFootballAura = null;
        }

        MonoSingleton<CombatManager>.Instance.KillAllEnemies();
        StopAllLoops();
        base.CancelAttackForCutscene();
    }

    protected override void Update()
    {
        base.Update();

        // The Unity bool check also fails for a destroyed Roog.
        if(m_InVsScreen && m_Roog)
            m_Roog.transform.position = transform.position;
    }

    public override bool IsEnemyEntranceSpecific()
    {
        return true;
    }

    public override IEnumerator ForbiddenFlourishEntrance(Vector3 aDestination, Vector3 aFacing, bool aOut)
    {
        m_InVsScreen = false;

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(SPAWNING_SFX, transform.position);

        SpawnRoog(aDestination);
        IgnoreBrotherCollision(true);

        // Vector3.left is (-1,0,0), so subtracting 0.8 of it moves the point 0.8 along +x: a
        // destination of (0,0,0) puts both Roog's entrance and Reex at (0.8,0,0).
        StartCoroutine(m_Roog.ForbiddenFlourishEntrance(aDestination - Vector3.left * 0.8f, aFacing, aOut));
        transform.position = aDestination - Vector3.left * 0.8f;
        // Reex is held kinematic and paused for the flourish; FlourishOut restores physics and
        // FightEntrance unpauses.
        GetComponent<Rigidbody>().isKinematic = true;
        PlayFlourishAnimation(aOut ? 2.5f : 0f, "FlourishIn");
        SetPaused(true);
        VisualTransform.LookAt(transform.position + aFacing);

        yield return new WaitForSeconds(2.5f);

        // With aOut, FlourishOut runs 2.5 s after this 2.5 s wait; otherwise the versus-screen
        // pinning starts and Roog leaves the global enemy list.
        if(aOut)
            Invoke("FlourishOut", 2.5f);
        else {

            m_InVsScreen = true;
            MonoSingleton<CombatManager>.Instance.UnregisterGlobalEnemy(m_Roog);
        }
    }

    public override void StartCombat()
    {
        base.StartCombat();
        // A forbidden mission's intro plays his entrance, which brings Roog, before the fight starts; a fight with no such
        // intro (the gauntlet's) plays it as the fight starts, and gives him back his moves when the intro would.
        if (!m_Roog)
            StartCoroutine(FightEntrance());
    }

    /// <summary>
    /// Timeline from its start: the entrance wait ends at 2.5 s, FlourishOut fires at 5 s, and Reex
    /// is unpaused at 6 s after the extra 3.5 s.
    /// </summary>
    IEnumerator FightEntrance()
    {
        yield return StartCoroutine(ForbiddenFlourishEntrance(transform.position, Vector3.forward, true));
        yield return new WaitForSeconds(3.5f);
        SetPaused(false);
    }

    void FlourishOut()
    {
        mAnimator.SetBool("IsRunning", true);
        // Runs toward the target and hands the rigidbody back to physics; StopRunning clears the
        // run animation 1.5 s later.
        MoveTowards(m_Target.transform.position, false, true);
        GetComponent<Rigidbody>().isKinematic = false;
        Invoke("StopRunning", 1.5f);
    }

    void IgnoreBrotherCollision(bool aIgnore)
    {
        // Stops Reex and Roog colliding with each other; it is turned on right after Roog spawns.
        Physics.IgnoreCollision(GetComponent<Collider>(), m_Roog.GetComponent<Collider>(), aIgnore);
    }

    void StopRunning()
    {
        mAnimator.SetBool("IsRunning", false);
    }

    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        // m_Data and m_VisualReference are set only here, after the base setup.
        FetchComponents();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // Each damage value is read by stat name; the clothesline stat shares its name with the
        // animation trigger.
        m_BamBamDamage = GetEnemyStat("BamBam");
        m_BrotherFootballDamage = GetEnemyStat("BrotherFootball");
        m_BrotherClotheslineDamage = GetEnemyStat(BROTHERCLOTHESLINE);
        m_MeleeDamage = GetEnemyStat(DAMAGE_STAT_NAME);
    }

    protected virtual void FetchComponents()
    {
        m_VisualReference = GetComponent<ReexVisualReference>();
        // The as cast gives null if the enemy data is not a ReexData.
        m_Data = GetEnemyData() as ReexData;
    }
    #endregion
    #region BamBam
    void OnEnterBamBam()
    {
        // Adds the BamBam speed bonus; OnExitBamBam subtracts the same amount, so the two must
        // stay paired.
        ChangeMoveSpeed(m_Data.m_BamBamSpeed, false);
        mAnimator.SetTrigger(BAMBAMIN);
        // The aura is parented to Reex so it follows the dash, and lasts 3 s.
        PlayingFX bamBamAura = PlayEnemyFX(m_Data.m_FXBamBamAura, transform.position, transform.forward, 3f, aPool: "CombatSpecific");
        bamBamAura.transform.SetParent(transform);
        LookAtTarget();
    }

    /// <summary>
    /// Animation event that starts the dash: collision with the target is restored, the hit
    /// collider is enabled, and the dash gets a destination, a 3 s timeout and a fresh first-hit
    /// flag.
    /// </summary>
    void OnBamBamStartAnimEvent()
    {
        Vector3 direction = (m_Target.transform.position - m_VisualReference.transform.position).normalized;
        direction.y = 0f;
        Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), false);
        m_VisualReference.m_BambamCollider.enabled = true;
        m_BamBamDestination = GetBamBamDestination(direction);
        m_BamBamTimeout = 3f;
        m_BamBamFirstHit = true;

        PlayingFX bamBamWeaponGlow = PlayEnemyFX(m_Data.m_FXBamBamWeaponGlow, m_VisualReference.m_WeaponTransform.position, transform.forward, 3f, aPool: "CombatSpecific");
        bamBamWeaponGlow.transform.SetParent(m_VisualReference.m_WeaponTransform);
    }

    Vector3 GetBamBamDestination(Vector3 aDirection)
    {
        float distance = m_Data.m_BamBamDistance;
        // Only the arena limit layer is tested, so the dash stops short of the arena edge but
        // passes other objects.
        int mask = 1 << LayerConstants.ARENA_LIMIT;

        RaycastHit terrainHit;

        // The dash is shortened to the wall hit: a BamBam distance of 10 with a limit 6 away gives
        // a destination 6 units along the direction.
        if (Physics.Raycast(transform.position, aDirection, out terrainHit, m_Data.m_BamBamDistance, mask)) {

            distance = terrainHit.distance;
        }
        
        return transform.position + aDirection * distance;
    }

    void OnUpdateBamBam()
    {
        if(m_BamBamDestination != Vector3.zero) {

            // IsBamBamTimeout is evaluated first, so the timer drains on every frame of the dash;
            // the dash ends on timeout or when MoveTowards returns true.
            if(IsBamBamTimeout() || MoveTowards(m_BamBamDestination, false, true)) {

                mAnimator.SetTrigger(BAMBAMOUT);
                // Zeroing the destination stops further movement until the next start event sets
                // one.
                m_BamBamDestination = Vector3.zero;
            }
        }
    }

    bool IsBamBamTimeout()
    {
        // Each call spends one frame's time from the 3 s budget.
        m_BamBamTimeout -= Time.deltaTime;
        return m_BamBamTimeout <= 0f;
    }

    void OnExitBamBam()
    {
        mAnimator.ResetTrigger(BAMBAMIN);
        mAnimator.ResetTrigger(BAMBAMOUT);
        // Disabling the collider ends BamBam hits, and the negative speed change undoes
        // OnEnterBamBam's bonus.
        m_VisualReference.m_BambamCollider.enabled = false;
        ChangeMoveSpeed(-m_Data.m_BamBamSpeed, false);
    }

    void OnBamBamStruckAnimEvent()
    {
        // The impact FX lands 2 units ahead of Reex, flattened to ground height 0.
        Vector3 bamBamGroundImpactPos = transform.position + 2f * transform.forward;
        bamBamGroundImpactPos.y = 0f;

        PlayEnemyFX(m_Data.m_FXBamBamGroundImpact, bamBamGroundImpactPos, transform.forward, 1f, aPool: "CombatSpecific");

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(BAMBAM_SFX, transform.position);
    }

    #endregion
    #region Brother Football
    void OnEnterBrotherFootball()
    {
        // Roog is put into its matching synchronized phase; Reex then waits for Roog's m_GetReady
        // event.
        m_Roog.SetSynchronizedPhase(Roog.ROOG_STATE.BROTHER_FOOTBALL);
        m_IsPathingToBrother = true;
        // Reex ignores the target's collider while running into position.
        Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), true);
        m_VisualReference.m_BrotherFootballCollider.enabled = true;
        m_Roog.m_GetReady += BrotherFootballReady;
    }

    void BrotherFootballReady()
    {
        // m_Ball keeps a repeated ready event from starting the kick twice; it is cleared only in
        // OnExitBrotherFootball.
        if (!m_Ball) {

            m_Ball = true;
            m_IsPathingToBrother = false;
            Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), false);
            m_Roog.m_GetReady -= BrotherFootballReady;
            mAnimator.ResetTrigger(BROTHERFOOTBALLOUT);
            mAnimator.SetTrigger(BROTHERFOOTBALLIN);

            // Roog kicks from Reex's position, and the launch itself waits for Roog's
            // m_SynchronizeReady event.
            m_Roog.BrotherFootballKick(transform.position);
            m_Roog.m_SynchronizeReady += BrotherFootballKick;
        }
    }

    void BrotherFootballKick()
    {
        m_Roog.m_SynchronizeReady -= BrotherFootballKick;

        // The launch points away from Roog, flattened to the ground plane: Roog at (0,0,-2) and
        // Reex at (0,0,0) give (0,0,1), scaled by the inward velocity.
        Vector3 velocity = -(m_Roog.transform.position - transform.position).normalized;
        velocity.y = 0f;
        m_RigidBody.velocity += m_Data.m_BrotherFootballVelocityIn * velocity;

        Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), true);

        m_Roog.ResetSynchronization();

        // Calls CancelBrotherFootball after 3 s whether or not a bounce happened.
        Invoke("CancelBrotherFootball", 3f);

        PlayEnemyFX(m_Data.m_FXFootballImpact, transform.position, transform.forward, 2f, aPool: "CombatSpecific");
        m_FXFootballAura = PlayEnemyFX(m_Data.m_FXFootballAura, transform.position, transform.forward, 0f, aPool: "CombatSpecific");
        m_FXFootballAura.transform.SetParent(transform);

        // A roll loop left from an earlier kick is stopped first so only one loop is tracked.
        if (m_RollLoop_SFX != null) {
            m_RollLoop_SFX.Stop();
            m_RollLoop_SFX = null;
        }
        m_RollLoop_SFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(FOOTBALL_ROLL_SFX, transform.position);
        m_RollLoop_SFX.FadeIn(.25f);
    }

    void OnUpdateBrotherFootball()
    {
        // Before the kick, Reex runs to the zone center, snaps onto it once within 1.5 units, and
        // each frame reports to Roog the football point and whether he has arrived.
        if (!m_Ball) {

            bool hasReachPoint = false;

            mAnimator.SetBool("IsRunning", false);

            Vector3 targetPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
            if(!IsInRange(targetPosition , 1.5f)) {

                MoveTowards(targetPosition, false, true);
                mAnimator.SetBool("IsRunning", true);
            }
            else {

                transform.position = targetPosition;
                hasReachPoint = true;
                LookAtTarget();
            }

            m_Roog.Synchronize(CalculateFootBallPoint(), hasReachPoint);
        }
        else if (m_Bounced) {

            // After an arena-limit bounce, Reex heads back to the center with a bonus of ten times
            // the out velocity, added and removed within this call; CancelBrotherFootball runs
            // when he is within 1.5 units.
            Vector3 targetPosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
            if(!IsInRange(targetPosition, 1.5f)) {

                ChangeMoveSpeed(m_Data.m_BrotherFootballVelocityOut * 10f, true);
                MoveTowards(targetPosition, false, true);
                ChangeMoveSpeed(-m_Data.m_BrotherFootballVelocityOut * 10f, true);
            }
            else {

                CancelBrotherFootball();
            }
        }
    }

    void CancelBrotherFootball()
    {
        mAnimator.SetTrigger(BROTHERFOOTBALLOUT);
        if(m_FXFootballAura != null) {

            m_FXFootballAura.AddToPool();
            m_FXFootballAura = null;
        }
        StartCoroutine(FadeOutSFX(m_RollLoop_SFX, .25f));
    }

    bool IsInRange(Vector3 aTarget, float aDistanceTreshold)
    {
        float sqrDistance = Vector3.SqrMagnitude(transform.position - aTarget);
        // Compares squared distances to avoid a square root: a threshold of 1.5 means a squared
        // distance under 2.25.
        return sqrDistance < (aDistanceTreshold * aDistanceTreshold);
    }

    Vector3 CalculateFootBallPoint()
    {
        Vector3 circleEntrancePosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        Vector3 direction = m_Target.transform.position - circleEntrancePosition;
        direction.y = 0f;

        // The point lies 2 units from the center on the side away from the target: center (0,0,0)
        // and target (4,0,0) give (-2,0,0).
        Vector3 footballPoint = circleEntrancePosition - direction.normalized * 2f;
        return footballPoint;
    }

    void OnExitBrotherFootball()
    {
        // Collision with the target is restored only if the kick sequence began; flags and
        // triggers are then reset for the next use.
        if (m_Ball)
            Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), false);

        m_Ball = false;
        m_Bounced = false;
        mAnimator.ResetTrigger(BROTHERFOOTBALLIN);
        mAnimator.ResetTrigger(BROTHERFOOTBALLOUT);
        m_VisualReference.m_BrotherFootballCollider.enabled = false;
    }

    void OnCollisionStart(GameObject aGameObject)
    {
        // Football contacts count only while its collider is enabled, from OnEnterBrotherFootball
        // until its exit.
        if (m_VisualReference.m_BrotherFootballCollider.enabled) {

            // The masks share a bit only when the object's layer equals the knight layer.
            if ((1 << aGameObject.layer & 1 << LayerConstants.KNIGHT) != 0) {

                KnightController knight = aGameObject.GetComponent<KnightController>();

                // Contact while still pathing to Roog knocks the knight back without damage or
                // impact FX.
                if (!m_IsPathingToBrother) {

                    var hit = new HitData(m_BrotherFootballDamage, this);
                    hit.HitFX = null;
                    hit.FxPoolName = "CombatSpecific";
                    knight.ReceiveHit(hit);

                    PlayEnemyFX(m_Data.m_FXFootballImpact, transform.position, transform.forward, 2f, aPool: "CombatSpecific");
                }

                knight.KnockBack((m_Target.transform.position - transform.position).normalized, m_Data.m_BrotherFootballKnockbackStrenght);
            }
            // Hitting the arena limit switches OnUpdateBrotherFootball to its return-to-center
            // branch.
            if ((1 << aGameObject.layer & 1 << LayerConstants.ARENA_LIMIT) != 0) {

                Bounce();
            }
        }

        if (m_VisualReference.m_BambamCollider.enabled && (1 << aGameObject.layer & 1 << LayerConstants.KNIGHT) != 0) {

            KnightController knight = aGameObject.GetComponent<KnightController>();
            // The first BamBam contact deals full damage and stuns; later contacts in the same
            // dash deal damage times the multiplier, truncated: 33 with 0.5 gives 16.
            var hit = new HitData(m_BamBamFirstHit ? m_BamBamDamage : (int)(m_BamBamDamage * m_Data.m_BamBamMultiplier), this);
            hit.HitFX = null;
            hit.FxPoolName = "CombatSpecific";
            knight.ReceiveHit(hit);

            if (m_BamBamFirstHit) {

                StunnedEffect stunnedEffect = knight.AddStatusEffect<StunnedEffect>(EPowerColor.NONE, false);
                StatusEffectData stunData = new StatusEffectData();
                stunData.m_Duration = m_Data.m_BamBamStunDuration;
                stunData.m_StatusClass = typeof(StunnedEffect);
                // The stun is only initialized when AddStatusEffect returned an effect.
                if (stunnedEffect != null) {

                    stunnedEffect.Init(stunData);
                }

                m_BamBamFirstHit = false;
            }
        }
    }

    void Bounce()
    {
        // Sets the flag read by OnUpdateBrotherFootball and turns the visual toward the zone
        // center.
        m_Bounced = true;
        Vector3 circleEntrancePosition = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        Vector3 direction = (m_Target.transform.position - circleEntrancePosition).normalized;
        direction.y = 0f;
        VisualTransform.LookAt(circleEntrancePosition);
    }
    #endregion
    #region BrotherClothesline
    void OnEnterBrotherClothesline()
    {
        m_ClotheslineRotation = false;
        // The step size is computed on entry from the current data and fixed timestep.
        CalculateRotationSpeed();
        m_Roog.SetSynchronizedPhase(Roog.ROOG_STATE.BROTHER_CLOTHESLINE);
        m_Roog.m_GetReady += BrotherClotheslineReady;
    }

    void BrotherClotheslineReady()
    {
        // m_ClotheslineActivated blocks a second ready event and, in OnUpdateBrotherClothesline,
        // ends the positioning phase.
        if (!m_ClotheslineActivated) {

            m_ClotheslineActivated = true;
            m_Roog.m_GetReady -= BrotherClotheslineReady;

            mAnimator.SetTrigger(BROTHERCLOTHESLINE);

            m_Roog.BrotherClotheslineActivate();
            m_Roog.m_SynchronizeReady += BrotherClotheslineActivate;
        }
    }

    void CalculateRotationSpeed()
    {
        m_ClotheslineAngleMax = m_Data.m_BrotherClotheslineRotation * 360;
        // Example: 2 rotations over 4 s give a maximum of 720 degrees; with a 0.02 s fixed step
        // each step adds 720 / 4 × 0.02 = 3.6 degrees, reaching 720 after 200 steps, or 4 s.
        m_ClotheslineAngleAccumulator = ((m_ClotheslineAngleMax / m_Data.m_BrotherClotheslineDuration) * Time.fixedDeltaTime);
    }

    void BrotherClotheslineActivate()
    {
        // Roog's block lasts the clothesline duration, and rotation begins 1 s after Roog signals
        // it is synchronized.
        m_Roog.SetBlockDuration(m_Data.m_BrotherClotheslineDuration);

        m_Roog.m_SynchronizeReady -= BrotherClotheslineActivate;

        Invoke("BrotherClotheslineStartRotation", 1f);
    }

    void BrotherClotheslineStartRotation()
    {
        PlayClotheslineFx(transform.position);

        m_ClotheslineRotation = true;
        // Trail and aura are parented to Reex and last the clothesline duration; a second aura
        // plays at Roog's position without a parent.
        PlayingFX clotheslineTrail = PlayEnemyFX(m_Data.m_FXClotheslineTrail, transform.position, transform.forward, m_Data.m_BrotherClotheslineDuration, aPool: "CombatSpecific");
        clotheslineTrail.transform.SetParent(transform);
        PlayingFX clotheslineAura = PlayEnemyFX(m_Data.m_FXClotheslineAura, transform.position, transform.forward, m_Data.m_BrotherClotheslineDuration, aPool: "CombatSpecific");
        clotheslineAura.transform.SetParent(transform);
        if (m_Roog) {
            PlayEnemyFX(m_Data.m_FXClotheslineAura, m_Roog.transform.position, m_Roog.transform.forward, m_Data.m_BrotherClotheslineDuration, aPool: "CombatSpecific");
        }
    }

    void OnUpdateBrotherClothesline()
    {
        // The whole update stops once the angle reaches the maximum; OnExitBrotherClothesline
        // resets the angle to 0.
        if (m_ClotheslineAngle < m_ClotheslineAngleMax) {

            if (!m_ClotheslineActivated) {

                bool hasReachPoint = false;

                mAnimator.SetBool("IsRunning", false);
                // Angle 0 is the point at the clothesline distance along +z from the center, where
                // Reex waits for Roog.
                Vector3 targetPosition = GetClotheslinePosition(0f);

                if (!IsInRange(targetPosition, 1.5f)) {

                    MoveTowards(targetPosition, false, true);
                    mAnimator.SetBool("IsRunning", true);
                    m_Roog.LookAtPosition(transform.position);
                }
                else {

                    transform.position = targetPosition;
                    hasReachPoint = true;
                    // Looking at the point 90 degrees further on the circle turns Reex toward the
                    // way he will travel.
                    VisualTransform.LookAt(GetClotheslinePosition(m_ClotheslineAngle + 90f));
                }

                m_Roog.Synchronize(MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position, hasReachPoint);
            }
            else if (m_ClotheslineRotation) {

                // Each fixed step advances the angle by the precomputed step and places Reex on
                // the circle.
                m_ClotheslineAngle += m_ClotheslineAngleAccumulator;
                transform.position = GetClotheslinePosition(m_ClotheslineAngle);
                VisualTransform.LookAt(GetClotheslinePosition(m_ClotheslineAngle + 90f));
                m_Roog.LookAtPosition(transform.position);
                mAnimator.SetBool("IsRunning", true);
                m_Roog.Synchronize(MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position, true);

                // At the maximum, both brothers go idle and the electric loop fades over 1 s.
                if (m_ClotheslineAngle >= m_ClotheslineAngleMax) {

                    mAnimator.SetBool("IsRunning", false);
                    m_Roog.ResetSynchronization();
                    m_Roog.GoIdle();

                    StartCoroutine(FadeOutSFX(m_ElectricalLoopSFX, 1f));
                    GoIdle();
                }
            }
        }
    }

    /// <summary>
    /// The loop fades for aTimer seconds before being stopped; a null audio object does nothing.
    /// </summary>
    IEnumerator FadeOutSFX(AudioObject aAudioObject, float aTimer)
    {
        if (aAudioObject != null) {
            aAudioObject.FadeOut(aTimer);
            yield return new WaitForSeconds(aTimer);
            aAudioObject.Stop();
            aAudioObject = null;
        }
    }

    Vector3 GetClotheslinePosition(float aAngleDegree)
    {
        Vector3 circleCenter = MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center.transform.position;
        Vector3 position = new Vector3();
        // Angle 0 is +z from the center and 90 is +x: with distance 5 and center (0,0,0), 90
        // degrees gives (5,0,0). Height is forced to 0.
        position.x = circleCenter.x + (m_Data.m_BrotherClotheslineDistance * Mathf.Sin(aAngleDegree * Mathf.Deg2Rad));
        position.y = 0f;
        position.z = circleCenter.z + (m_Data.m_BrotherClotheslineDistance * Mathf.Cos(aAngleDegree * Mathf.Deg2Rad));
        return position;
    }

    void OnExitBrotherClothesline()
    {
        // Only an activated clothesline is reset, restoring collision with the target and the
        // angle for the next run.
        if (m_ClotheslineActivated) {

            m_ClotheslineActivated = false;
            m_ClotheslineAngle = 0f;
            Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), false);
        }
    }

    void PlayClotheslineFx(Vector3 aSpawnPoint)
    {
        m_FXClothesline = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXClothesline, aSpawnPoint, Quaternion.identity.eulerAngles, m_Data.m_BrotherClotheslineDuration, "CombatSpecific");
        // When the FX returns to its pool, the handler drops the reference so cancel code does not
        // pool it again.
        m_FXClothesline.OnAddedToPool += OnClotheslineReturnedToPool;
        // Parented to VisualTransform so the FX follows Reex's position and facing.
        m_FXClothesline.transform.parent = VisualTransform;
        // The FX carries a ReexBrotherClothesline component that receives the clothesline damage
        // with Reex as its source.
        m_FXClothesline.GetComponent<ReexBrotherClothesline>().Init(m_BrotherClotheslineDamage, this);

        if (m_ElectricalLoopSFX != null) {
            m_ElectricalLoopSFX.Stop();
            m_ElectricalLoopSFX = null;
        }

        m_ElectricalLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(CLOTHESLINE_SFX, transform.position);
        m_ElectricalLoopSFX.FadeIn(1f);
    }

    void OnClotheslineReturnedToPool(PlayingFX aFx)
    {
        aFx.OnAddedToPool -= OnClotheslineReturnedToPool;
        m_FXClothesline = null;
    }
    #endregion
    #region Manage Roog
    void SpawnRoog(Vector3 aPosition)
    {
        // A dead Roog is released first so that a new one is created; a living Roog is reused.
        ManageEnemyList();

        if (!m_Roog) {

            m_Roog = MonoSingleton<EnemySpawnManager>.Instance.CreateEnemy(EEnemy.ROOG, aPosition) as Roog;
            // Hits on Roog go to OnRoogHitReceived, which takes them from Reex's HP.
            m_Roog.m_OnHitReceived += OnRoogHitReceived;

            m_Roog.PlaySpawningSFX();
        }
    }

    void ManageEnemyList()
    {
        if (m_Roog != null && m_Roog.IsDead()) {

            m_Roog.m_OnHitReceived -= OnRoogHitReceived;
            Destroy(m_Roog.gameObject);
            m_Roog = null;
        }
    }

    void OnRoogHitReceived(int aHit)
    {
        // Reex and Roog share Reex's HP, so damage to either can KO Reex.
        HP -= aHit;
        if (IsDead())
            GoKO();
    }
    #endregion
    #region Basic Attack
    void BasicAttackDoneAnimEvent()
    {
        // Animation event: every collider on the knight layer within 3 units whose
        // CharacterController is not Reex's own takes melee damage.
        var colliders = Physics.OverlapSphere(transform.position, 3f, 1 << LayerConstants.KNIGHT);
        for (int i = 0; i < colliders.Length; i++) {
            CharacterController characterController = colliders[i].GetComponent<CharacterController>();
            if (characterController != null && characterController != GetComponent<CharacterController>()) {

                var hit = new HitData(m_MeleeDamage, this);
                hit.HitFX = null;
                hit.FxPoolName = "CombatSpecific";
                characterController.ReceiveHit(hit);
            }
        }
    }

    #endregion

    protected void OnDestroy() {

        // Unsubscribes from the sampler and stops both audio loops before the base cleanup.
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        StopAllLoops();
        base.OnDestroy();
    }

    /// <summary>
    /// Stops and forgets both looping sounds; called by cutscene cancel and OnDestroy.
    /// </summary>
    void StopAllLoops() {

        if (m_RollLoop_SFX != null) {
            m_RollLoop_SFX.Stop();
            m_RollLoop_SFX = null;
        }
        if (m_ElectricalLoopSFX != null) {
            m_ElectricalLoopSFX.Stop();
            m_ElectricalLoopSFX = null;
        }
    }
}
