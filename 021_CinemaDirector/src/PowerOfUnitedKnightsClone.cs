using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

/// <summary>
/// The Knights in the air version of PowerOfUnitedKnights
/// </summary>
public class PowerOfUnitedKnightsClone : MonoBehaviour, IPoolableObject, IArcher
{
    /// <summary>
    /// SerializeField is redundant on public fields; it sits above the doc comment here.
    /// </summary>
    [SerializeField]
    /// <summary>
    /// Reference to the melee awareness collision sensor.
    /// </summary>
    public CollisionSampler m_CanAttackCollision = null;

    [SerializeField]
    /// <summary>
    /// The collision sensor attached to the object who's parent will handle hit collection from the animation.
    /// If more than one object receive a hit from an animation, they'll each have to animation callbacs.
    /// </summary>
    public CollisionSampler m_HitCollider = null;

    [SerializeField]
    /// <summary>
    /// Parent transform for the rigid body to handle collision dead zones.
    /// </summary>
    public Rigidbody m_Rigidbody = null;

    [SerializeField]
    /// <summary>
    /// Reference to hero animator component.
    /// </summary>
    public Animator m_Animator = null;

    /// <summary>
    /// The data for the power this unit uses.
    /// </summary>
    PowerOfUnitedKnightsData m_Data = null;

    /// <summary>
    /// The knight who cast the power.
    /// </summary>
    KnightController m_Knight = null;

    /// <summary>
    /// The patrol position.
    /// </summary>
    Vector3 m_NextPosition;

    /// <summary>
    /// The state of the clone to update.
    /// </summary>
    StateMachineGame m_StateMachine = null;

    /// <summary>
    /// The target for the knight to attack.
    /// </summary>
    CharacterController m_CurrentTarget = null;

    /// <summary>
    /// The trail fx.
    /// </summary>
    PlayingFX m_TrailFX;

    /// <summary>
    /// The impact fx.
    /// </summary>
    PlayingFX m_ImpactFX;

    /// <summary>
    /// If it already touch the ground.
    /// </summary>
    bool m_TouchTheGround = false;

    /// <summary>
    /// If the knight is already waiting in the idle patrol.
    /// </summary>
    bool m_AlreadyWaitingPatrol = false;

    /// <summary>
    /// The patrol coroutine id.
    /// </summary>
    const string PATROL_COROUTINE_ID = "WaitTimePatrol";

    /// <summary>
    /// The attack cortoutine id.
    /// </summary>
    const string ATTACK_COROUTINE_ID = "Attack";

    /// <summary>
    /// The name of the animation to attack.
    /// </summary>
    const string ANIM_ATTACK = "Attack";

    /// <summary>
    /// The name of the animation to run.
    /// </summary>
    const string ANIM_RUN = "IsRunning";

    /// <summary>
    /// The name of the animation to Idle.
    /// </summary>
    const string ANIM_IDLE = "IsIdle";

    /// <summary>
    /// the distance necessary to not patrol
    /// </summary>
    const float PATROL_TRESHOLD = 3;

    /// <summary>
    /// The time to live of the impact fx.
    /// </summary>
    const float IMPACT_FX_TIME = 4;

    /// <summary>
    /// The time to live of the trail fx.
    /// </summary>
    const float TRAIL_FX_TIME = 2;

    /// <summary>
    /// Initialize some parameters
    /// </summary>
    public void Init(EKnightType aKnightType)
    {
        // m_Data must already be set by OnExitPool, because Init reads it straight away.
        m_Knight = m_Data.m_Caster;
        // The downward push makes the clone fall from the sky, and the ground hit in
        // OnCollisionEnter moves it out of Initialization.
        m_Rigidbody.AddForce(Vector3.down * m_Data.m_ImpulsionForce, UnityEngine.ForceMode.Acceleration);
        InitStateMachine();
    }

    #region Attack
    /// <summary>
    /// Determines whether allied hero can make a melee attack on this target while he's affected by the power.
    /// </summary>
    /// <param name="aTarget">target to determine can attack</param>
    protected virtual bool IsTargetInRange(Transform aTarget)
    {
        return m_CanAttackCollision.IsCollidingWith(aTarget.gameObject);
    }
    #endregion

    #region StateMachine
    /// <summary>
    /// Handle the states and transitions between them.
    /// </summary>
    private void InitStateMachine()
    {
        m_StateMachine = new StateMachineGame();

        // Initialization.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.INITIALISATION, StateMachineGame.TypeActionState.Update,
            OnUpdateInitialization);

        // Idle.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.IDLE, StateMachineGame.TypeActionState.OnEnter, OnEnterIdle);
        // Idle and Seek run in FixedUpdate because they set the rigidbody's velocity; Attack runs
        // in Update.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.IDLE, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateIdle);

        // Seek.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.OnEnter, OnEnterSeek);
        m_StateMachine.AddState(KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.FixedUpdate, OnUpdateSeek);
        m_StateMachine.AddState(KNIGHTCLONE_STATE.SEEK, StateMachineGame.TypeActionState.OnExit, OnExitSeek);

        // Attack.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.OnEnter, OnEnterAttack);
        m_StateMachine.AddState(KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.Update, OnUpdateAttack);
        m_StateMachine.AddState(KNIGHTCLONE_STATE.ATTACK, StateMachineGame.TypeActionState.OnExit, OnExitAttack);
        
        // Unspawn.
        m_StateMachine.AddState(KNIGHTCLONE_STATE.UNSPAWN, StateMachineGame.TypeActionState.OnEnter, OnEnterUnspawn);

        // The clone stays in Initialization until m_TouchTheGround is set by a ground collision.
        m_StateMachine.SetState(KNIGHTCLONE_STATE.INITIALISATION);
    }
    #region FixedUpdate
    /// <summary>
    /// Updates the state machine at fixed intervals.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.SMFixedUpdate();
        }
    }
    #endregion

    #region Update
    /// <summary>
    /// Updates the state machine.
    /// </summary>
    private void Update()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.SMUpdate();
        }
    }
    #endregion
    #endregion

    #region Callbacks
    /// <summary>
    /// Changes anim state once the initial jump is done.
    /// </summary>
    private void OnUpdateInitialization()
    {
        if (m_TouchTheGround)
        {
            m_StateMachine.SetState(KNIGHTCLONE_STATE.IDLE);
        }
    }

    /// <summary>
    /// Makes knight idle, looking for target and setting next position.
    /// </summary>
    private void OnEnterIdle()
    {
        m_AlreadyWaitingPatrol = false;
        // The patrol point is picked around the casting knight, not the clone, so clones stay near
        // their caster.
        GetNextPosition(m_Knight.transform.position, true);
        m_Animator.SetBool(ANIM_RUN, false);
    }

    /// <summary>
    /// Finds an enemy in the allies detect range.
    /// </summary>
    private void OnUpdateIdle()
    {
       if(LookForTarget())
       {
           m_StateMachine.SetState(KNIGHTCLONE_STATE.SEEK);
       }
       else
       {
           Patrol();
       }
    }

    /// <summary>
    /// Makes the knight seek the enemy.
    /// </summary>
    private void OnEnterSeek()
    {
        // Assumes LookForTarget has just set m_CurrentTarget, since Seek is only entered from Idle
        // after a target is found.
        GetNextPosition(m_CurrentTarget.transform.position, false);
        m_Animator.SetBool(ANIM_RUN, true);
    }

    /// <summary>
    /// Check if the target is in range while seeking it.
    /// </summary>
    private void OnUpdateSeek()
    {
        // Stopping Attack here covers the case where Seek was entered from Attack while the
        // coroutine was still running.
        if(m_CurrentTarget.IsDead())
        {
            StopCoroutine(ATTACK_COROUTINE_ID);
            m_StateMachine.SetState(KNIGHTCLONE_STATE.IDLE);
        }
        else if(IsTargetInRange(m_CurrentTarget.transform))
        {
            m_StateMachine.SetState(KNIGHTCLONE_STATE.ATTACK);
        }
        else
        {
            // The destination is refreshed every step so the clone keeps turning toward a moving
            // target.
            GetNextPosition(m_CurrentTarget.transform.position , false);
            MoveForward();
        }
    }
    /// <summary>
    /// Called when exiting Seek state.
    /// </summary>
    private void OnExitSeek()
    {
        m_Animator.SetBool(ANIM_RUN, false);
    }

    /// <summary>
    /// Makes the knight do an attack.
    /// </summary>
    private void OnEnterAttack()
    {
        // Clears leftover run velocity so the clone doesn't slide while swinging.
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        // Restarted so only one attack loop ever drives the animator.
        StopCoroutine(ATTACK_COROUTINE_ID);
        StartCoroutine(ATTACK_COROUTINE_ID);
    }

    /// <summary>
    /// Checks if any condition warrants going back in other state.
    /// </summary>
    private void OnUpdateAttack()
    {
        if (m_CurrentTarget != null)
        {
            transform.LookAt(m_CurrentTarget.transform.position);

            if(m_CurrentTarget.IsDead())
            {
                StopCoroutine(ATTACK_COROUTINE_ID);
                m_StateMachine.SetState(KNIGHTCLONE_STATE.IDLE);
            }
            else if(!IsTargetInRange(m_CurrentTarget.transform))
            {
                StopCoroutine(ATTACK_COROUTINE_ID);
                m_StateMachine.SetState(KNIGHTCLONE_STATE.SEEK);
            }
        }
        else
        {
            StopCoroutine(ATTACK_COROUTINE_ID);
            m_StateMachine.SetState(KNIGHTCLONE_STATE.IDLE);
        }
    }

    /// <summary>
    /// Called when knight stops attacking.
    /// </summary>
    private void OnExitAttack()
    {
        // Leaving Attack goes to Seek or Idle, and OnEnterIdle or OnExitSeek clears the run flag
        // again when needed.
        m_Animator.SetBool(ANIM_RUN, true);
        StopCoroutine(ATTACK_COROUTINE_ID);
    }
    #endregion

    #region Unspawn
    /// <summary>
    /// Called when unspawning, sets the outgoing trajectory.
    /// </summary>
    private void OnEnterUnspawn()
    {
        // Faces the world origin before being pushed upward to fly out.
        transform.LookAt(Vector3.zero);
        m_Rigidbody.AddForce(Vector3.up * m_Data.m_ImpulsionForce, UnityEngine.ForceMode.Acceleration);
    }
    #endregion

    #region Falling
    /// <summary>
    /// Called when cloudn collide with something.
    /// </summary>
    private void OnCollisionEnter(Collision a_Collision)
    {
        // Only the first ground contact counts; any later collisions are ignored.
        if(a_Collision.gameObject.layer == LayerConstants.GROUND && !m_TouchTheGround)
        {
            MonoSingleton<GameAudioManager>.Instance.StopSound(m_Data.m_KnightFallSfxLinkage);
            MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_KnightImpactSfxLinkage);

            m_TouchTheGround = true;
            // The falling trail fx is returned to the pool before the impact fx starts.
            AddFXToPool();
            m_ImpactFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_ImpactAuraFX, transform.position, Vector3.zero, IMPACT_FX_TIME, "Power");
        }
    }
    #endregion

    #region Helper Methods
    /// <summary>
    /// Look for target in seek state.
    /// </summary>
    private bool LookForTarget()
    {
        m_CurrentTarget = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_AllyDetectRange);
        return m_CurrentTarget != null;
    }

    /// <summary>
    /// Move the allied hero forward.
    /// </summary>
    private void MoveForward() 
    {
        m_Rigidbody.velocity = m_Data.m_AllySpeed * transform.forward;
    }

    /// <summary>
    /// Gets a position for the hero to go to.
    /// </summary>
    private void GetNextPosition(Vector3 aPosition, bool aRandomPositionAroundPosition)
    {
        
        Vector3 dest;

        if(aRandomPositionAroundPosition)
        {
            // A random point within the patrol radius of the given position.
            dest = CombatEnemyUtil.GetRandomPositionAroundPosition(aPosition, m_Data.m_PatrolRadius);
        }
        else
        {
            dest = aPosition;
        }


        // A destination outside the arena is ignored, and the previous m_NextPosition and facing
        // are kept.
        if(!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(dest))
        {
            return;
        }
        else
        {
            m_NextPosition = dest;
            transform.LookAt(m_NextPosition);
        }
    }

    /// <summary>
    /// Patrols the idle position
    /// </summary>
    private void Patrol()
    {
        // Closer than 3 units counts as arrived, and the clone then waits before picking a new
        // point.
        if(Vector3.Distance(transform.position, m_NextPosition) > PATROL_TRESHOLD)
        {
            MoveForward();
            m_Animator.SetBool(ANIM_RUN, true);
        }
        else
        {
            // The flag stops the wait coroutine from being restarted on every fixed step.
            if (!m_AlreadyWaitingPatrol)
            {
                m_Animator.SetBool(ANIM_RUN, false);
                m_Rigidbody.velocity = Vector3.zero;
                m_AlreadyWaitingPatrol = true;

                StopCoroutine(PATROL_COROUTINE_ID);
                StartCoroutine(PATROL_COROUTINE_ID);
            }
        }
    }

    /// <summary>
    /// Do the attack animation at every cooldown until target is dead or of of range.
    /// </summary>
    /// <returns></returns>
    private IEnumerator Attack()
    {
        while (m_CurrentTarget != null)
        {
            if(!m_CurrentTarget.IsDead())
            {
                m_Animator.SetBool(ANIM_IDLE, false);
                m_Animator.SetTrigger(ANIM_ATTACK);

                // After each swing the clone waits m_AllyAttackFrequency seconds before attacking
                // again.
                float timer = m_Data.m_AllyAttackFrequency; 
                while (timer > 0)
                {
                    timer -= Time.deltaTime;
                    yield return null;
                }
                m_Animator.SetBool(ANIM_IDLE, true);
            }
            else
            {
                // While the target is dead the loop only yields each frame; the state machine
                // stops the coroutine.
                yield return null;
            }
        }
    }

    /// <summary>
    /// Wait paitently at a patrol position. Sets a new position at the end of the timer.
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitTimePatrol()
    {
        m_Animator.SetBool(ANIM_RUN, false);
        float timer = m_Data.m_TimeStayInPositionPatrol;
        while (timer > 0)
        {
            // Finding a target ends the wait early. m_AlreadyWaitingPatrol stays true, and
            // OnEnterIdle resets it later.
            if (m_StateMachine.CompareState(KNIGHTCLONE_STATE.SEEK))
            {
                yield break;
            }
            timer -= Time.deltaTime;
            yield return null;
        }
        m_AlreadyWaitingPatrol = false;
        GetNextPosition(m_Knight.transform.position, true);
    }


    /// <summary>
    /// Makes the clone fly out of the battlefield.
    /// </summary>
    public void UnspawnClone()
    {
        AttachTrailToAlly();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_KnightFliesOutSfxLinkage);
        if(m_StateMachine != null)
        {
            m_StateMachine.SetState(KNIGHTCLONE_STATE.UNSPAWN);
        }
    }
    #endregion

    #region Callback OnAnimation

    /// <summary>
    /// Called during melee attack animation.
    /// </summary>
    private void OnMeleeHit()
    {
        if (m_HitCollider != null)
        {
            // Only colliders on the enemy layer are hit. Crit is rolled per target, and
            // already-dead receivers are skipped.
            List<GameObject> lHitColliders = m_HitCollider.GetCollisions(LayerMaskConstants.ENEMY);
            for (int i = 0; i < lHitColliders.Count; ++i)
            {
                HitableObject lReceiver = lHitColliders[i].GetComponent<HitableObject>();

                bool lIsCrit = UnityEngine.Random.value < m_Knight.m_CritChance.GetCappedValue();
                HitData lHitData = m_Knight.CreateNewMeleeHitData(EHitStrength.MEDIUM, m_Data.GenericData.m_PowerElement);
                lHitData.IsCrit = lIsCrit;
                lHitData.PowerColor = m_Data.GenericData.PowerColor;
                lHitData.AttackPowerPercent = m_Data.m_AttackPowerPercent;

                if (!lReceiver.IsDead())
                    lReceiver.ReceiveHit(lHitData);
            }
        }
    }
    #endregion

    #region Callback OnShotMotionComplete


    public void OnShotMotionComplete()
    {
        FireArrow();
    }

    void FireArrow()
    {
        // Arrow speed comes from that knight's own data, so clone arrows fly at its speed.
        AaronData lAaronData = ((AaronData) EKnightMap.GetValue(EKnightType.Aaron).target);
        AaronVisualReference lAaronVisRef = GetComponent<AaronVisualReference>();

        AaronArrow lArrow = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_AaronArrow, lAaronVisRef.m_ArrowSpawnReference.position, Vector3.zero, 0, "Power").GetComponent<AaronArrow>();       
        lArrow.Fire(this, lAaronVisRef.m_ArrowSpawnReference.position, GetArrowDirection(), lAaronData.m_ArrowSpeedInMeterPerSecond);
    }

    Vector3 GetArrowDirection()
    {
        // update our arrow's position by where our On Hit origin is, and take into
        // account our parent's direction
        AaronVisualReference lAaronVisRef = GetComponent<AaronVisualReference>();

        // Aims 5 units ahead of the clone and keeps the direction flat (y = 0), so arrows fly
        // level from the spawn point.
        Vector3 lDir = transform.position + transform.forward * 5;
        Vector3 lArrowFinalPosition = (lDir - lAaronVisRef.m_ArrowSpawnReference.position);
        lArrowFinalPosition.y = 0;
        return lArrowFinalPosition;
    }





    public void OnArrowHit(Arrow aArrow, List<GameObject> aEnemyList)
    {
        m_Knight.HitEnemiesWithPower(aEnemyList, aArrow.gameObject.transform.position, m_Data.m_AttackPowerPercent,
            m_Data.GenericData.PowerColor, m_Data.GenericData.m_PowerElement, aArrow.IsPearcingArrow, aArrow.IsComboFinalHit);
        // Piercing arrows continue on after a hit; all others are destroyed.
        if (!aArrow.IsPearcingArrow)
        {
            aArrow.Kill();
        }
    }


    #endregion

    #region Animation CB

    /// <summary>
    /// Returns the trail and impact fx to the pool.
    /// </summary>
    public void AddFXToPool()
    {
        if (m_TrailFX != null)
        {
            m_TrailFX.AddToPool();
            m_TrailFX = null;
        }

        if (m_ImpactFX != null)
        {
            m_ImpactFX.AddToPool();
            m_ImpactFX = null;
        }
    }

    /// <summary>
    /// Attaches a trail fx to the clone.
    /// </summary>
    public void AttachTrailToAlly()
    {
        m_TrailFX = MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_TrailFX, transform.position, Vector3.zero, TRAIL_FX_TIME, "Power");
        // Parented to the clone so the trail follows it during the fall or the flight out.
        m_TrailFX.transform.SetParent(transform);

    }


    public void OnExitPool()
    {
        // The power data is read again on every spawn from the pool, before Init uses it.
        m_Data = PowerUtil.GetPowerData(EPower.POWER_OF_UNITED_KNIGHTS).SpecificData as PowerOfUnitedKnightsData;
        AttachTrailToAlly();
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_Data.m_KnightFallSfxLinkage);
    }

    public void OnEnterPool()
    {
        transform.rotation = Quaternion.identity;
        transform.position = Vector3.zero;
        // Clearing the state machine stops Update and FixedUpdate until Init builds a new one.
        m_StateMachine = null;
        m_TouchTheGround = false;
        m_AlreadyWaitingPatrol = false;
        AddFXToPool();
    }

    private void PlayFootStep()
    {
    }

    protected virtual void OnAttackDone()
    {
    }

    private void ChangeState(System.Enum aState)
    {
        // Does nothing when there is no state machine or when the state is already current, so the
        // state's OnEnter isn't run again.
        if(m_StateMachine == null || m_StateMachine.CompareState(aState))
        {
            return;
        }
        m_StateMachine.SetState(aState);
    }
    #endregion
}
