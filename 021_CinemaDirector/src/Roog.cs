/*
 * Runs a boss that idles for a two-second cooldown, then either enters a state forced from outside
 * through SetSynchronizedPhase or takes the next entry of the current phase's attack order from
 * its data. Each attack is a state on the shared state machine: a spiral swim around the combat
 * zone centre, a block that reflects physical hits, an escape that ends in a targeted leap, and
 * two paired moves. In the paired moves, Synchronize supplies a meeting point and the m_GetReady,
 * m_SynchronizeReady and m_OnHitReceived callbacks exchange signals with the partner. Animation
 * events move several attacks forward. Timers, FX handles and loop sounds live in fields that the
 * enter, update and exit handlers share. SetupEnemy must have fetched m_Data before any attack
 * state runs.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Roog : ForbiddenBoss
{
    public enum ROOG_STATE
    {
        /// <summary>
        /// Values run from 13 through 17. In m_SynchronizedState the value 0 means no forced state,
        /// which OnUpdateIdle tests with &gt; 0 and ResetSynchronization writes back.
        /// </summary>
        SWIM = 13, BLOCK, ESCAPE_DEATH_FROM_ABOVE, BROTHER_FOOTBALL, BROTHER_CLOTHESLINE
    }

    protected RoogVisualReference m_VisualReference;
    protected RoogData m_Data;

    //Animators
    private const string SWIMIN = "SwimIn";
    private const string SWIMOUT = "SwimOut";
    private const string BLOCKIN = "BlockIn";
    private const string BLOCKOUT = "BlockOut";
    private const string BLOCKSIDESTEP = "BlockSidestep";
    private const string DEATHFROMABOVE = "DeathFromAbove";
    private const string BROTHERFOOTBALL = "BrotherFootball";
    private const string BROTHERCLOTHESLINE = "BrotherClothesline";

    //SFX Names
    private const string SWIM_SFX = "Roog_EarthSwimLoop_SFX";
    private const string SHIELD_SFX = "Roog_RockShield_Loop_SFX";
    private const string DEATHFROMABOVE_SFX = "Roog_DeathFromAbove_SFX";
    private const string KICK_SFX = "Roog_KickReex_SFX";
    private const string SPAWNING_SFX = "Roog_Spawning_SFX";

    //Loop sound cache
    AudioObject m_SwimLoop_SFX;
    AudioObject m_BlockLoopSFX;

    //Attack variations
    public System.Action m_GetReady;
    /// <summary>
    /// Raised from the football propulsion and clothesline animation events; the clothesline side
    /// step is armed only when this is set.
    /// </summary>
    public System.Action m_SynchronizeReady;
    /// <summary>
    /// When set, ReceiveHit reports the damage actually taken and then refills HP to MaxHP, so
    /// unblocked hits never lower HP for long.
    /// </summary>
    public System.Action<int> m_OnHitReceived;
    int m_SwimDamage;
    int m_DeathFromAboveDamage;
    /// <summary>
    /// Landing marker for death from above; OnTargetReturnedToPool clears it when the pool takes
    /// the FX back.
    /// </summary>
    PlayingFX m_FXTarget;
    PlayingFX m_FXEscapeTrail;
    PlayingFX m_FXSwimTrail;

    //KTA
    private int m_CurrentAttackIndex = -1;
    /// <summary>
    /// Seconds of idle left before the next attack; set back to 2 when an attack is chosen and when
    /// the clothesline exits.
    /// </summary>
    private float m_Cooldown = 2.0f;
    private CollisionSampler m_CollisionSampler;

    //Combat synchronization
    private ROOG_STATE m_SynchronizedState;
    /// <summary>
    /// Vector3.zero means there is no meeting point, and SynchronizePosition then does nothing.
    /// </summary>
    private Vector3 m_SynchronizedDestination = Vector3.zero;
    private bool m_SynchronizationReady = false;

    //Block
    private float m_BlockTimeout;

    //Swim
    private bool m_SwimReady = false;
    private bool m_SwimInProgress = false;
    /// <summary>
    /// Degrees travelled along the spiral; reaching m_SwimAngleMax ends the swim.
    /// </summary>
    private float m_SwimAngle;
    private float m_SwimWakeAngle;
    private float m_SwimAngleMax;
    /// <summary>
    /// Degrees added per fixed step, computed by CalculateRotationSpeed.
    /// </summary>
    private float m_SwimAngleAccumulator;

    //Death from above
    private bool m_DeathFromAboveActivated = false;
    private bool m_SideStepActive = false;
    private float m_EscapeTimeout;
    /// <summary>
    /// True while walking to the meeting point; OnCollisionStart knocks back knights only in that
    /// time.
    /// </summary>
    private bool m_IsPathingToBrother = false;

    /// <summary>
    /// Subscribes to the collision sampler before base.Start; OnDestroy removes the handler again.
    /// </summary>
    protected override void Start()
    {
        m_MoveEpsilonSqr = 1.5f;
        m_CollisionSampler = GetComponent<CollisionSampler>();
        m_CollisionSampler.OnCollisionStart += OnCollisionStart;
        base.Start();
    }

    /// <summary>
    /// Registers the enter, update and exit handlers for each attack state before the base
    /// registration. Swim updates in FixedUpdate because m_SwimAngleAccumulator is scaled by
    /// Time.fixedDeltaTime.
    /// </summary>
    protected override void InitStateMachine()
    {
        mStateMachine.AddState(ROOG_STATE.SWIM, StateMachineGame.TypeActionState.OnEnter, OnEnterSwim);
        mStateMachine.AddState(ROOG_STATE.SWIM, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateSwim);

        mStateMachine.AddState(ROOG_STATE.BLOCK, StateMachineGame.TypeActionState.OnEnter, OnEnterBlock);
        mStateMachine.AddState(ROOG_STATE.BLOCK, StateMachineGame.TypeActionState.Update, OnUpdateBlock);
        mStateMachine.AddState(ROOG_STATE.BLOCK, StateMachineGame.TypeActionState.OnExit, OnExitBlock);

        mStateMachine.AddState(ROOG_STATE.ESCAPE_DEATH_FROM_ABOVE, StateMachineGame.TypeActionState.OnEnter, OnEnterEscape);
        mStateMachine.AddState(ROOG_STATE.ESCAPE_DEATH_FROM_ABOVE, StateMachineGame.TypeActionState.Update, OnUpdateEscape);

        mStateMachine.AddState(ROOG_STATE.BROTHER_FOOTBALL, StateMachineGame.TypeActionState.OnEnter, OnEnterBrotherFootball);
        mStateMachine.AddState(ROOG_STATE.BROTHER_FOOTBALL, StateMachineGame.TypeActionState.Update, OnUpdateBrotherFootball);

        mStateMachine.AddState(ROOG_STATE.BROTHER_CLOTHESLINE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateBrotherClothesline);
        mStateMachine.AddState(ROOG_STATE.BROTHER_CLOTHESLINE, StateMachineGame.TypeActionState.OnExit, OnExitBrotherClothesline);

        base.InitStateMachine();
        // Idle is entered here only when the boss is not crowd controlled.
        if (!IsCrowdControlled())
        {
            GoIdle();
        }

    }

    public void SetSynchronizedPhase(ROOG_STATE aState)
    {
        m_SynchronizedState = aState;
    }

    /// <summary>
    /// Height is dropped so the point sits at y = 0, the same plane the swim path uses.
    /// aBrotherReady decides whether SynchronizePosition may snap onto the point.
    /// </summary>
    public void Synchronize(Vector3 aDestination, bool aBrotherReady)
    {
        m_SynchronizedDestination = aDestination;
        m_SynchronizedDestination.y = 0.0f;
        m_SynchronizationReady = aBrotherReady;
    }

    public void ResetSynchronization()
    {
        m_SynchronizedDestination = Vector3.zero;
        m_SynchronizedState = 0;
        m_SynchronizationReady = false;
    }

    /// <summary>
    /// Runs every update in the paired states. It walks toward the meeting point until it is within
    /// 1.5 units. Then, only when the partner is ready, it snaps exactly onto the point, clears
    /// stale triggers, restores the collision with the target that OnEnterBrotherFootball disabled,
    /// and invokes m_GetReady. With m_GetReady unset, nothing past the snap runs, so the snap
    /// repeats every frame.
    /// </summary>
    private void SynchronizePosition()
    {
        if (m_SynchronizedDestination != Vector3.zero)
        {
            // Cleared first and set again only while moving, so the run animation stops on the
            // frame the boss arrives.
            mAnimator.SetBool("IsRunning", false);
            if (!IsInRange(m_SynchronizedDestination, 1.5f))
            {
                MoveTowards(m_SynchronizedDestination, false, true);
                mAnimator.SetBool("IsRunning", true);
                m_IsPathingToBrother = true;
            }
            else
            {
                if (m_SynchronizationReady == true)
                {
                    transform.position = m_SynchronizedDestination;
                    if (m_GetReady != null)
                    {
                        ResetAnimator();
                        //Reset variables
                        Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), false);
                        m_IsPathingToBrother = false;
                        m_GetReady.Invoke(); //Brother FB
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears all eight attack triggers, so a trigger that was set but not consumed in one state
    /// cannot fire in the next.
    /// </summary>
    private void ResetAnimator()
    {
        mAnimator.ResetTrigger(SWIMIN);
        mAnimator.ResetTrigger(SWIMOUT);
        mAnimator.ResetTrigger(BLOCKIN);
        mAnimator.ResetTrigger(BLOCKOUT);
        mAnimator.ResetTrigger(BLOCKSIDESTEP);
        mAnimator.ResetTrigger(DEATHFROMABOVE);
        mAnimator.ResetTrigger(BROTHERFOOTBALL);
        mAnimator.ResetTrigger(BROTHERCLOTHESLINE);
    }

    /// <summary>
    /// Compares squared distances to avoid a square root. For example, a threshold of 1.5 gives a
    /// limit of 2.25, so a point 1.4 away (1.96) is in range. Height is included in the distance.
    /// </summary>
    private bool IsInRange(Vector3 aTarget, float aDistanceTreshold)
    {
        float distanceSqr = Vector3.SqrMagnitude(transform.position - aTarget);
        return distanceSqr < aDistanceTreshold * aDistanceTreshold;
    }

    /// <summary>
    /// Drops the height difference so the visual only yaws toward the point.
    /// </summary>
    public void LookAtPosition(Vector3 aLookAtPosition)
    {
        Vector3 dest = aLookAtPosition - transform.position;
        dest.y = 0.0f;
        VisualTransform.forward = dest;
    }

    public void PlaySpawningSFX()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(SPAWNING_SFX, transform.position, 0.0f, 500.0f);
    }

    /// <summary>
    /// While the cooldown runs, the boss turns toward its target. Once the cooldown reaches zero,
    /// it attacks only with a living target and outside power activation. A forced synchronized
    /// state takes priority over the next entry in the attack order.
    /// </summary>
    protected override void OnUpdateIdle()
    {
        base.OnUpdateIdle();
        if (m_Cooldown <= 0.0f)
        {
            if (HasTarget() && !mStateMachine.CompareState(FORBIDDEN_BOSS_STATE.POWER_ACTIVATION))
            {
                if (m_SynchronizedState > 0)
                {
                    ChangeState(m_SynchronizedState);
                }
                else
                {
                    SetNextState(m_CurrentAttackIndex);
                }
            }
        }
        else
        {
            LookAtTarget();
            m_Cooldown -= Time.deltaTime;
        }
    }

    private bool HasTarget()
    {
        return m_Target != null && !(m_Target as KnightController).IsDead();
    }

    /// <summary>
    /// Steps circularly through the current phase's attack order. With 3 entries and aNextState 2,
    /// 3 &gt;= 3, so the index wraps to 0; with aNextState -1 it becomes 0. After a phase change,
    /// the first call only resets the index to -1 and clears the flag, so the next idle tick starts
    /// the new phase's list from its first attack.
    /// </summary>
    private void SetNextState(int aNextState)
    {
        if (m_Data == null)
        {
            return;
        }

        if (m_PhaseChanging)
        {
            m_CurrentAttackIndex = -1;
            m_PhaseChanging = false;
        }
        else
        {
            if (m_Data.m_AttackPhases.Length > 0)
            {
                m_CurrentAttackIndex = (aNextState + 1) >= m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders.Length ? 0 : aNextState + 1;
                ChangeState(m_Data.m_AttackPhases[(int)m_CurrentBossPhase].m_AttackOrders[m_CurrentAttackIndex]);
                m_Cooldown = 2.0f;
            }
        }
    }

    /// <summary>
    /// Returns to idle, where the cooldown and SetNextState take care of the new phase.
    /// </summary>
    protected override void PhaseChange()
    {
        GoIdle();
    }

    /// <summary>
    /// Moves to the next phase value and raises the flag that SetNextState consumes on its next
    /// call.
    /// </summary>
    public void PhaseChangeManual()
    {
        m_CurrentBossPhase = (FORBIDDEN_BOSS_PHASE)((int)m_CurrentBossPhase + 1);
        m_PhaseChanging = true;
    }
    /// <summary>
    /// Removes attack leftovers (FX, loop sounds, enemy layer collision) before the base KO
    /// handling.
    /// </summary>
    protected override void OnEnterKO()
    {
        mAnimator.SetTrigger("KO");
        CancelAttackForCutscene();
        base.OnEnterKO();
    }

    /// <summary>
    /// Places the boss, pauses it and makes its body kinematic for the flourish. With aOut,
    /// FlourishOut is scheduled 2.5 s after the 2.5 s wait, so the boss resumes about 5 s after the
    /// start. Without aOut, nothing here undoes the pause.
    /// </summary>
    public override IEnumerator ForbiddenFlourishEntrance(Vector3 aDestination, Vector3 aFacing, bool aOut)
    {
        transform.position = aDestination;

        PlayFlourishAnimation(aOut? 2.5f : 0.0f, "FlourishIn");

        SetPaused(true);
        VisualTransform.LookAt(transform.position + aFacing);
        GetComponent<Rigidbody>().isKinematic = true;
        yield return new WaitForSeconds(2.5f);

        if (aOut)
        {
            Invoke("FlourishOut", 2.5f);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming this method breaks the scheduled call.
    /// </summary>
    private void FlourishOut()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        SetPaused(false);
    }

    /// <summary>
    /// Restores the enemy-to-enemy collisions that SetUntouchable may have disabled, returns the
    /// live target and escape FX to their pool, and stops the loop sounds.
    /// </summary>
    protected override void CancelAttackForCutscene()
    {
        Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, false);
        if (m_FXTarget != null)
        {
            m_FXTarget.AddToPool();
            m_FXTarget = null;
        }

        if (m_FXEscapeTrail != null)
        {
            m_FXEscapeTrail.AddToPool();
            m_FXEscapeTrail = null;
        }

        StopAllLoops();
    }

    /// <summary>
    /// FetchComponents runs after the base setup; m_Data, which every attack reads, stays null
    /// until then.
    /// </summary>
    public override void SetupEnemy(EEnemy aEnemyToSpawn, bool aVortexSpawning)
    {
        base.SetupEnemy(aEnemyToSpawn, aVortexSpawning);
        FetchComponents();
    }

    protected override void InitEnemyStats()
    {
        base.InitEnemyStats();
        // Damage values come from enemy stats looked up by name; the death-from-above key reuses
        // the animator trigger constant.
        m_SwimDamage = GetEnemyStat("Swim");
        m_DeathFromAboveDamage = GetEnemyStat(DEATHFROMABOVE);
    }

    protected virtual void FetchComponents()
    {
        m_VisualReference = GetComponent<RoogVisualReference>();
        // The as cast gives null when the enemy data is not RoogData, and SetNextState then
        // returns without choosing an attack.
        m_Data = (GetEnemyData() as RoogData);
    }

    /// <summary>
    /// Recomputes the spiral step from data and clears the swim flags. Nulling the loop sound field
    /// lets OnUpdateSwim start a fresh loop.
    /// </summary>
    private void OnEnterSwim()
    {
        CalculateRotationSpeed();
        m_SwimReady = false;
        m_SwimAngle = 0.0f;
        m_SwimWakeAngle = 0.0f;
        m_SwimInProgress = false;
        m_SwimLoop_SFX = null;
        ResetAnimator();
    }

    /// <summary>
    /// Moves through three stages per fixed step. First it walks to the combat zone centre until
    /// within 1.5 units. Next, once, it triggers the dive animation with the wake FX and loop
    /// sound; a non-null m_SwimLoop_SFX keeps this stage from repeating while waiting. Last, after
    /// OnSwimStartAnimEvent sets m_SwimInProgress, it advances along the spiral until m_SwimAngle
    /// reaches m_SwimAngleMax.
    /// </summary>
    private void OnUpdateSwim()
    {
        if (m_SwimAngle < m_SwimAngleMax)
        {
            if (!m_SwimReady)
            {
                Vector3 destination = (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center as Component).transform.position;
                mAnimator.SetBool("IsRunning", false);
                if (!IsInRange(destination, 1.5f))
                {
                    MoveTowards(destination, false, true);
                    mAnimator.SetBool("IsRunning", true);
                }
                else
                {
                    m_SwimReady = true;
                }
            }
            else if (!m_SwimInProgress && m_SwimLoop_SFX == null)
            {
                mAnimator.SetTrigger(SWIMIN);
                //SFX
                if(m_SwimLoop_SFX != null)
                {
                    m_SwimLoop_SFX.Stop();
                    m_SwimLoop_SFX = null;
                }

                CreateSwimWake();
                m_SwimLoop_SFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(SWIM_SFX, transform.position, 0.0f, 500.0f);
                if (m_SwimLoop_SFX)
                {
                    m_SwimLoop_SFX.FadeIn(1.0f);
                }
            }
            else if (m_SwimInProgress)
            {
                // Position is recomputed from the angle on every step rather than moved by
                // velocity.
                m_SwimAngle += m_SwimAngleAccumulator;
                transform.position = GetSwimPosition(m_SwimAngle);

                m_FXSwimTrail.transform.localPosition = Vector3.zero;

                // Looks ahead along the spiral by a lead that grows with progress: 0° at the
                // start, 22.5° halfway and 45° at the end.
                VisualTransform.LookAt(GetSwimPosition(m_SwimAngle + ((m_SwimAngle / m_SwimAngleMax) * 45)));

                // Counts down a wake interval that shrinks from 30° at the start to 10° at the
                // end; halfway, the reset value is 10 + 0.5 × 20 = 20°.
                m_SwimWakeAngle = m_SwimWakeAngle - m_SwimAngleAccumulator;
                if (m_SwimWakeAngle <= 0)
                {
                    float minAngle = 10.0f;
                    float maxAngle = 30.0f;

                    float newAngle = minAngle + (1.0f - (m_SwimAngle / m_SwimAngleMax)) * (maxAngle - minAngle);
                    m_SwimWakeAngle = newAngle;
                }

                // When the spiral finishes, the swim speed added by OnSwimStartAnimEvent is
                // subtracted again, the emerge FX plays and the loop fades over 1 s. Later updates
                // do nothing because m_SwimAngle stays at its maximum.
                if (m_SwimAngle >= m_SwimAngleMax)
                {
                    m_FXSwimTrail = null;
                    mAnimator.SetTrigger(SWIMOUT);
                    ChangeMoveSpeed(-m_Data.m_SwimSpeed, false);
                    PlayEnemyFX(m_Data.m_FXSwimEmerge, transform.position, transform.forward, 1.0f, -1.0f, "CombatSpecific", false);
                    StartCoroutine(FadeOutSFX(m_SwimLoop_SFX, 1.0f));
                }
            }
        }
    }

    /// <summary>
    /// Stop is delayed by the fade time so the loop ends after it has faded out.
    /// </summary>
    private IEnumerator FadeOutSFX(AudioObject aAudioObject, float aTimer)
    {
        if(aAudioObject != null)
        {
            aAudioObject.FadeOut(aTimer);
            yield return new WaitForSeconds(aTimer);
            aAudioObject.Stop();
            aAudioObject = null;
        }
    }

    /// <summary>
    /// The wake FX lives for the swim duration and is parented to the visual so it follows the
    /// boss. Its StonePath gets the swim damage and hit FX, then is fired forward.
    /// </summary>
    private void CreateSwimWake()
    {
        m_FXSwimTrail = PlayEnemyFX(m_Data.m_FXSwimWake, transform.position, transform.forward, m_Data.m_SwimDuration, -1.0f, "CombatSpecific", false);
        m_FXSwimTrail.transform.SetParent(m_VisualReference.transform);
        m_FXSwimTrail.transform.localPosition = Vector3.zero;
        StonePath sp = m_FXSwimTrail.GetComponent<StonePath>();
        sp.Init(m_SwimDamage, m_Data.m_SwimDuration, m_Data.m_FXSwimWakeHitFX, this);
        sp.Shoot(transform.forward, 0.0f);
    }

    /// <summary>
    /// Animation event: adds the swim speed, which is removed again when the spiral ends, and lets
    /// OnUpdateSwim start advancing.
    /// </summary>
    private void OnSwimStartAnimEvent()
    {
        ChangeMoveSpeed(m_Data.m_SwimSpeed, false);
        m_SwimInProgress = true;
    }

    /// <summary>
    /// Worked example: 2 turns over 4 s with a 0.02 s fixed step gives m_SwimAngleMax = 720° and
    /// 720 / 4 × 0.02 = 3.6° per step. The spiral then takes 200 steps, which is exactly the swim
    /// duration.
    /// </summary>
    private void CalculateRotationSpeed()
    {
        m_SwimAngleMax = m_Data.m_SwimRotation * 360.0f;
        m_SwimAngleAccumulator = (m_SwimAngleMax / m_Data.m_SwimDuration) * Time.fixedDeltaTime;
    }

    //https://math.stackexchange.com/questions/260096/find-the-coordinates-of-a-point-on-a-circle
    //Calculation of spiral points second method
    private Vector3 GetSwimPosition(float aAngleDegree)
    {
        // The radius grows linearly with the current m_SwimAngle, not with the argument, so the
        // look-ahead point shares the same radius. For example, halfway through with a maximum
        // radius of 6 the radius is 3. Around the zone centre, 0° points along +z and 90° along
        // +x.
        float maxRatioRadius = m_SwimAngle / m_SwimAngleMax;
        float radius = maxRatioRadius * m_Data.m_SwimMaxRadius;

        Vector3 position = (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center as Component).transform.position;

        Vector3 swimPosition;

        swimPosition.x = position.x + radius * Mathf.Sin(aAngleDegree * Mathf.Deg2Rad);
        swimPosition.y = 0.0f;
        swimPosition.z = position.z + radius * Mathf.Cos(aAngleDegree * Mathf.Deg2Rad);

        return swimPosition;
    }

    private void OnEnterBlock()
    {
        ResetAnimator();
        StartBlockAura(m_Data.m_BlockDuration);
    }

    /// <summary>
    /// Used by both the block state and SetBlockDuration. It arms the reflect window and attaches
    /// an aura FX that lasts one second longer than the block. It also replaces any running shield
    /// loop and schedules that loop to end at aDuration + 1 s.
    /// </summary>
    private void StartBlockAura(float aDuration)
    {
        mAnimator.SetTrigger(BLOCKIN);
        m_BlockTimeout = aDuration;
        PlayingFX fx = PlayEnemyFX(m_Data.m_FXBlockAura, transform.position, transform.forward, aDuration + 1.0f, -1.0f, "CombatSpecific", false);
        fx.transform.SetParent(transform);

        if(m_BlockLoopSFX != null)
        {
            m_BlockLoopSFX.Stop();
            m_BlockLoopSFX = null;
        }
        m_BlockLoopSFX = MonoSingleton<GameAudioManager>.Instance.Play3DSound(SHIELD_SFX, transform.position, 0.0f, 500.0f);
        m_BlockLoopSFX.FadeIn(1.0f);
        StartCoroutine(StopAudioObjectDelayed(m_BlockLoopSFX, aDuration + 1.0f, 1.0f));
    }

    /// <summary>
    /// Waits aTimer minus the fade time, then fades and stops, so the sound ends aTimer seconds
    /// after the call. For example, a timer of 6 and a fade of 1 waits 5 s, then fades for 1 s.
    /// </summary>
    private IEnumerator StopAudioObjectDelayed(AudioObject aAudioObject, float aTimer, float aFadeOut)
    {
        yield return new WaitForSeconds(aTimer - aFadeOut);
        if (aAudioObject != null)
        {
            aAudioObject.FadeOut(aFadeOut);
            yield return new WaitForSeconds(aFadeOut);
            aAudioObject.Stop();
            aAudioObject = null;
        }
    }

    /// <summary>
    /// Each update counts the timeout down through IsBlockTimeout. Once the timeout expires, both
    /// triggers are set on every frame in this state, and OnExitBlock clears them on exit.
    /// </summary>
    private void OnUpdateBlock()
    {
        if (IsBlockTimeout())
        {
            mAnimator.SetBool("IsRunning", false);
            mAnimator.SetTrigger(BLOCKIN);
            mAnimator.SetTrigger(BLOCKOUT);
        }
        else
        {
            LookAtTarget();
        }
    }

    private void OnExitBlock()
    {
        mAnimator.ResetTrigger(BLOCKIN);
        mAnimator.ResetTrigger(BLOCKOUT);
        mAnimator.ResetTrigger(BLOCKSIDESTEP);
    }

    /// <summary>
    /// Decrements the timer as a side effect, so it must be called once per frame; the clothesline
    /// update calls it only for this decrement.
    /// </summary>
    private bool IsBlockTimeout()
    {
        m_BlockTimeout -= Time.deltaTime;
        return m_BlockTimeout <= 0.0f;
    }

    /// <summary>
    /// Follows one of three paths. During an active block, a physical hit is not taken, and a copy
    /// scaled by m_BlockDamageReflected goes back to the hitter (a factor of 0.5 turns 40 flat
    /// damage into 20, truncated to int). With m_OnHitReceived set, the damage actually dealt is
    /// measured from HP, reported, and then HP is refilled. Otherwise the base handling applies,
    /// including to elemental hits during a block.
    /// </summary>
    public override void ReceiveHit(HitData aHitData)
    {
        if (m_BlockTimeout > 0.0f && IsAttackPhysical(aHitData))
        {
            mAnimator.SetTrigger(BLOCKSIDESTEP);

            HitData reflectedDamage = new HitData(aHitData.MinDamage, aHitData.Hitter, null);

            if (reflectedDamage.Hitter)
            {
                reflectedDamage.FlatDamage = (int)(aHitData.FlatDamage * m_Data.m_BlockDamageReflected);
                reflectedDamage.MinDamage = (int)(aHitData.MinDamage * m_Data.m_BlockDamageReflected);
                reflectedDamage.Hitter.ReceiveHit(reflectedDamage);
            }
        }
        else if (m_OnHitReceived != null)
        {
            int oldHP = HP;
            base.ReceiveHit(aHitData);
            int realDamage = oldHP - HP;
            m_OnHitReceived(realDamage);
            HP = MaxHP;
        }
        else
        {
            base.ReceiveHit(aHitData);
        }
    }

    private bool IsAttackPhysical(HitData aHitData)
    {
        // A null or empty element list counts as physical; a list with entries does not.
        return aHitData.DamageElement == null || aHitData.DamageElement.Count == 0;
    }

    /// <summary>
    /// Adds the flee speed, allows 8 s for the run, and switches off collision with the walls, both
    /// screen-edge colliders, the target and other enemies. The boss also becomes invincible and
    /// untargetable while it heads for the point that GetOppositeOutScreenPos derives from its
    /// position and the zone centre.
    /// </summary>
    private void OnEnterEscape()
    {
        ChangeMoveSpeed(m_Data.m_FleeSpeed, false);
        m_EscapeTimeout = 8.0f;
        ResetAnimator();
        m_DeathFromAboveActivated = false;

        SetArenaLimitCollision(true);

        m_MoveDestination = CombatEnemyUtil.GetOppositeOutScreenPos(transform.position, (MonoSingleton<EnemySpawnManager>.Instance.GetCurrentCombatZone().m_Center as Component).transform.position);

        m_FXEscapeTrail = PlayEnemyFX(m_Data.m_FXEscapeTrail, transform.position, transform.forward, 0.0f, -1.0f, "CombatSpecific", false);
        m_FXEscapeTrail.transform.SetParent(transform);
    }

    /// <summary>
    /// Until the leap starts, the run ends on the timeout or when MoveTowards returns true. Then
    /// the flee speed is removed and the leap begins. The timeout is checked first, so the timer
    /// ticks every frame and MoveTowards is skipped on the frame it expires.
    /// </summary>
    private void OnUpdateEscape()
    {
        if (!m_DeathFromAboveActivated)
        {
            if (IsEscapeTimeout() || MoveTowards(m_MoveDestination, false, true))
            {
                ChangeMoveSpeed(-m_Data.m_FleeSpeed, false);
                OnEnterDeathFromAbove();
            }
        }
    }

    private bool IsEscapeTimeout()
    {
        m_EscapeTimeout -= Time.deltaTime;
        return m_EscapeTimeout <= 0.0f;
    }

    /// <summary>
    /// Passing true ignores the walls, screen edges, target and enemy layer, unfreezes Y rotation
    /// and sets the run animation; passing false reverses all of it.
    /// </summary>
    private void SetArenaLimitCollision(bool aIgnore)
    {
        SetUntouchable(aIgnore);
        FreezeRotationY(!aIgnore);

        mAnimator.SetBool("IsRunning", aIgnore);

        Collider roogCollider = GetComponent<Collider>();

        Collider[] wallColliders = MonoSingleton<CombatManager>.Instance.m_WallCollider.GetComponentsInChildren<Collider>();
        for (int i = 0; i < wallColliders.Length; i++)
        {
            Physics.IgnoreCollision(roogCollider, wallColliders[i], aIgnore);
        }
        Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_LeftCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), aIgnore);
        Physics.IgnoreCollision(MonoSingleton<CombatManager>.Instance.GetCombatCamera.m_RightCombatCollider.GetComponentInChildren<Collider>(), GetComponent<Collider>(), aIgnore);
    }

    /// <summary>
    /// Marks the target's current position with the target FX, starts the timed leap and returns
    /// the escape trail to the pool.
    /// </summary>
    private void OnEnterDeathFromAbove()
    {
        ResetAnimator();
        m_DeathFromAboveActivated = true;
        PlayTargetFx(m_Target.transform.position);
        StartCoroutine(DeathFromAbove());
        if(m_FXEscapeTrail != null)
        {
            m_FXEscapeTrail.AddToPool();
            m_FXEscapeTrail = null;
        }

    }

    /// <summary>
    /// After m_DeathFromAboveTimer, the leap animation and sound start, and 0.5 s later the boss is
    /// moved onto the marker. The marker lives for the timer plus 1 s.
    /// </summary>
    private IEnumerator DeathFromAbove()
    {
        yield return new WaitForSeconds(m_Data.m_DeathFromAboveTimer);

        mAnimator.SetBool("IsRunning", false);
        mAnimator.SetTrigger(DEATHFROMABOVE);

        MonoSingleton<GameAudioManager>.Instance.Play3DSound(DEATHFROMABOVE_SFX, transform.position, 0.0f, 500.0f);

        yield return new WaitForSeconds(0.5f);
        transform.position = m_FXTarget.transform.position;
    }

    /// <summary>
    /// Animation event at landing; damage and the restoring of collisions run from here, not from
    /// the coroutine.
    /// </summary>
    private void DeathFromAboveLandAnimEvent()
    {
        StartCoroutine(SquishArea());
    }

    /// <summary>
    /// Plays the impact FX and deals area damage at once, then after one second restores collisions
    /// and targetability.
    /// </summary>
    private IEnumerator SquishArea()
    {
        PlayEnemyFX(m_Data.m_FXDeathFromAboveImpact, transform.position, transform.forward, 2.0f, -1.0f, "CombatSpecific", false);
        JumpAreaDamage();

        yield return new WaitForSeconds(1.0f);

        SetUntouchable(false);
        SetArenaLimitCollision(false);
    }

    private void SetUntouchable(bool aUntouchable)
    {
        IsInvincible = aUntouchable;
        if (m_Target != null)
        {
            Physics.IgnoreCollision(m_Target.GetComponent<Collider>(), GetComponent<Collider>(), aUntouchable);
        }
        Physics.IgnoreLayerCollision(LayerConstants.ENEMY, LayerConstants.ENEMY, aUntouchable);
        SetTargetable(!aUntouchable);
    }

    /// <summary>
    /// The overlap covers both the knight and enemy layers, but only colliders whose object has a
    /// living KnightController take damage.
    /// </summary>
    private void JumpAreaDamage()
    {
        Collider[] colliders = Physics.OverlapSphere(transform.position, m_Data.m_DeathFromAboveRadius, (1 << LayerConstants.KNIGHT) | (1 << LayerConstants.ENEMY));
        for (int i = 0; i < colliders.Length; i++)
        {
            KnightController kn = colliders[i].GetComponent<KnightController>();
            if (kn != null && !kn.IsDead())
            {
                HitData damage = new HitData(m_DeathFromAboveDamage, this, null);
                damage.HitFX = null;
                damage.FxPoolName = "CombatSpecific";
                kn.ReceiveHit(damage);
            }
        }
    }

    /// <summary>
    /// The marker's lifetime is one second longer than the leap delay. The pool-return handler
    /// unsubscribes itself and clears the field.
    /// </summary>
    private void PlayTargetFx(Vector3 aSpawnPoint)
    {
        m_FXTarget = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FXTarget, aSpawnPoint, Quaternion.identity.eulerAngles, m_Data.m_DeathFromAboveTimer + 1.0f, "CombatSpecific", -1.0f, false, false);
        m_FXTarget.OnAddedToPool += OnTargetReturnedToPool;
    }

    private void OnTargetReturnedToPool(PlayingFX aFx)
    {
        aFx.OnAddedToPool -= OnTargetReturnedToPool;
        m_FXTarget = null;
    }

    //Implementing skills
    private void OnEnterBrotherFootball()
    {
        // Switches off collision with the target while walking to the partner; SynchronizePosition
        // switches it back on when the partner is ready.
        Physics.IgnoreCollision(GetComponent<Collider>(), m_Target.GetComponent<Collider>(), true);
    }

    private void OnUpdateBrotherFootball()
    {
        SynchronizePosition();
    }

    /// <summary>
    /// Knocks a bumped knight away from the boss along the line between them, using the knockback
    /// strength from data, but only while the boss is pathing.
    /// </summary>
    private void OnCollisionStart(GameObject aGameObject)
    {
        if (m_IsPathingToBrother && ((1 << aGameObject.layer) & (1 << LayerConstants.KNIGHT)) != 0)
        {
            KnightController knight = aGameObject.GetComponent<KnightController>();
            knight.KnockBack((knight.Position - transform.position).normalized, m_Data.m_PathKnockbackStrength);
        }
    }

    /// <summary>
    /// Entry point for the partner: faces the given point and plays the kick; the propulsion
    /// animation event then raises m_SynchronizeReady.
    /// </summary>
    public void BrotherFootballKick(Vector3 aLookAtPosition)
    {
        LookAtPosition(aLookAtPosition);
        mAnimator.SetTrigger(BROTHERFOOTBALL);
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(KICK_SFX, transform.position, 0.0f, 500.0f);
    }

    private void OnBrotherFootballPropulseAnimEvent()
    {
        if (m_SynchronizeReady != null)
        {
            m_SynchronizeReady();
        }
    }

    /// <summary>
    /// Lets the partner start a block aura of any length, and clears side stepping so a new
    /// clothesline event has to arm it again.
    /// </summary>
    public void SetBlockDuration(float aDuration)
    {
        m_SideStepActive = false;
        StartBlockAura(aDuration);
    }

    /// <summary>
    /// Ticks the block timer (its result is ignored) so reflection ends on time, keeps the position
    /// synchronized, and sets the side-step trigger on every fixed step once it is armed.
    /// </summary>
    private void OnUpdateBrotherClothesline()
    {
        IsBlockTimeout();
        SynchronizePosition();
        if (m_SideStepActive)
        {
            mAnimator.SetTrigger(BLOCKSIDESTEP);
        }
    }

    public void BrotherClotheslineActivate()
    {
        mAnimator.SetTrigger(BROTHERCLOTHESLINE);
    }

    /// <summary>
    /// Only when the callback is set does the event raise the mass to 1000, so collisions barely
    /// push the boss, and arm side stepping.
    /// </summary>
    private void OnBrotherClotheslineAnimEvent()
    {
        if (m_SynchronizeReady != null)
        {
            m_SynchronizeReady();
            GetComponent<Rigidbody>().mass = 1000.0f;
            m_SideStepActive = true;
        }
    }

    /// <summary>
    /// Clears the triggers before setting BLOCKOUT so the exit animation is the only one pending,
    /// restores mass 1 and restarts the idle cooldown.
    /// </summary>
    private void OnExitBrotherClothesline()
    {
        ResetAnimator();
        m_SideStepActive = false;
        mAnimator.SetTrigger(BLOCKOUT);
        GetComponent<Rigidbody>().mass = 1.0f;
        m_Cooldown = 2.0f;
    }

    /// <summary>
    /// Unsubscribes, restores every collision ignored during the escape and stops the loops. The
    /// Physics.IgnoreLayerCollision setting is global, so leaving it on would affect every enemy.
    /// </summary>
    protected void OnDestroy()
    {
        m_CollisionSampler.OnCollisionStart -= OnCollisionStart;
        SetArenaLimitCollision(false);
        StopAllLoops();
        base.OnDestroy();
    }

    /// <summary>
    /// Stops both loops at once without the fades used in normal play.
    /// </summary>
    private void StopAllLoops()
    {
        if (m_SwimLoop_SFX != null)
        {
            m_SwimLoop_SFX.Stop();
            m_SwimLoop_SFX = null;
        }

        if (m_BlockLoopSFX != null)
        {
            m_BlockLoopSFX.Stop();
            m_BlockLoopSFX = null;
        }
    }
}
