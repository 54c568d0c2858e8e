/*
 * Drives a summoned combat bot through a state machine. After Init it passes through NONE into a
 * two-second SPAWN, then patrols random points near the caster in IDLE and WAIT, chases the
 * closest enemy in SEEK and strikes it in ATTACK, until a power event puts it in DISSAPEAR.
 * Unity's Update and FixedUpdate forward to the state machine, so SPAWN and ATTACK advance per
 * frame while IDLE and SEEK move the rigidbody per physics step. Animation events call back into
 * the class to deal damage, end a swing and play footsteps, and two power-manager events decide
 * when the bot stops or its effect is pooled.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;


public class MechMasterBot : UnityBehaviour, IPoolableObject
{
    private const string ATTACK_SOUND = "MechMaster_Attack_SFX";
    private const float ATTACK_OFFSET = 0.5f;

    /// <summary>
    /// Distance in world units, measured in full 3D, within which a patrol point counts as reached
    /// and IDLE hands over to WAIT.
    /// </summary>
    private const float PATROL_ARRIVAL_TRESHOLD = 1.5f;
    /// <summary>
    /// Patrol only pushes the body while farther than this. IDLE calls Patrol only beyond 1.5
    /// units, so on that path this check always passes.
    /// </summary>
    private const float PATROL_TRESHOLD = 1f;

    private const float ATTACK_GOTO_TRESHOLD = 1.5f;

    /// <summary>
    /// Seconds spent in SPAWN before IDLE. At 60 frames per second, OnUpdateSpawn reaches it after
    /// about 120 frames.
    /// </summary>
    private const float SPAWN_DURATION = 2f;

    private const string ANIM_TRIGGER_ATTACK = "Attack";
    private const string ANIM_PARAM_IS_IDLE = "IsIdle";
    private const string ANIM_PARAM_IS_RUNNING = "IsRunning";

    /// <summary>
    /// Reports contact with the target. SEEK switches to ATTACK on contact, and ATTACK falls back
    /// to SEEK when contact is lost. It is off while pooled and turned on by Init.
    /// </summary>
    public CollisionSampler m_CollisionSampler;

    private MechMasterData m_Data;

    private StateMachine m_StateMachine;

    /// <summary>
    /// Set only by LookForTarget, which overwrites it with null when no enemy is in range.
    /// </summary>
    private CharacterController m_Target;

    private Animator m_Animator;

    private Rigidbody m_Body;

    /// <summary>
    /// World position of the current patrol point, not a direction. RandomizeDirection refreshes it
    /// every second.
    /// </summary>
    private Vector3 m_DirToGo;

    private Collider m_Collider;

    private readonly string[] FOOTSTEP_SOUNDS = new string[5]
    {
        "MechMaster_Footstep01_SFX",
        "MechMaster_Footstep02_SFX",
        "MechMaster_Footstep03_SFX",
        "MechMaster_Footstep04_SFX",
        "MechMaster_Footstep05_SFX",
    };

    /// <summary>
    /// Built once per Init from the power data and reused for every hit.
    /// </summary>
    private HitData m_Hitdata;

    /// <summary>
    /// Handles kept so a state can stop the previous run of a loop before starting a new one.
    /// </summary>
    private Coroutine m_AttackCoroutine;
    private Coroutine m_RandomizeCoroutine;

    private float m_SpawnTimer;

    public Collider Collider
    {
        get { return m_Collider; }
    }

    /// <summary>
    /// Must run before the bot acts. It subscribes to the power-manager events, builds the hit
    /// data, caches components and turns on the collision sampler. The state machine is built only
    /// on first use and kept across pool reuse. Setting NONE chains straight into SPAWN, so every
    /// Init restarts the spawn delay.
    /// </summary>
    public virtual void Init(MechMasterData aData, Vector3 aSpawnPos)
    {
        PowerActivationManager.Instance.PowerDurationDone += OnPowerDurationDone;
        PowerActivationManager.Instance.PowerCanceled += OnPowerCanceled;
        m_Data = aData;

        m_Hitdata = new HitData(m_Data.m_BotFlatDamage, m_Data.m_Caster, m_Data.GenericData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_BotDamageBonusPercent,
            PowerColor = m_Data.GenericData.PowerColor
        };

        m_SpawnTimer = 0.0f;

        m_Animator = GetComponent<Animator>();
        m_Body = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();

        m_DirToGo = Vector3.zero;

        if (m_StateMachine == null)
        {
            InitStateMachine();
        }

        EnableCollisionSample(true);

        // NONE's enter handler switches immediately to SPAWN.
        m_StateMachine.SetState(MECH_MASTER_BOT.NONE);
    }

    private void FixedUpdate()
    {
        // Physics-step handlers of the current state (IDLE, SEEK) run here.
        if (m_StateMachine != null)
        {
            m_StateMachine.SMFixedUpdate();
        }
    }

    private void Update()
    {
        // Per-frame handlers (SPAWN, ATTACK) run here. The null check covers frames before the
        // first Init.
        if (m_StateMachine != null)
        {
            m_StateMachine.SMUpdate();
        }
    }

    #region StateMachine
    /// <summary>
    /// Registers the enter, update, fixed-update and exit handlers for each state. WAIT, DISSAPEAR
    /// and NONE have only enter handlers, so the bot stays put in them until something else changes
    /// the state.
    /// </summary>
    private void InitStateMachine()
    {
        m_StateMachine = new StateMachine();

        m_StateMachine.AddState(MECH_MASTER_BOT.SPAWN, StateMachine.TypeActionState.OnEnter, OnEnterSpawn);
        m_StateMachine.AddState(MECH_MASTER_BOT.SPAWN, StateMachine.TypeActionState.Update,  OnUpdateSpawn);

        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.OnEnter,  OnEnterAttack);
        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.Update,   OnUpdateAttack);
        m_StateMachine.AddState(MECH_MASTER_BOT.ATTACK, StateMachine.TypeActionState.OnExit,   OnExitAttack);

        m_StateMachine.AddState(MECH_MASTER_BOT.IDLE, StateMachine.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(MECH_MASTER_BOT.IDLE, StateMachine.TypeActionState.FixedUpdate, OnUpdateIdle);

        m_StateMachine.AddState(MECH_MASTER_BOT.SEEK, StateMachine.TypeActionState.OnEnter, OnEnterSeek);
        m_StateMachine.AddState(MECH_MASTER_BOT.SEEK, StateMachine.TypeActionState.FixedUpdate, OnUpdateSeek);

        m_StateMachine.AddState(MECH_MASTER_BOT.WAIT, StateMachine.TypeActionState.OnEnter, OnEnterWait);

        m_StateMachine.AddState(MECH_MASTER_BOT.DISSAPEAR, StateMachine.TypeActionState.OnEnter, OnEnterDissapear);

        m_StateMachine.AddState(MECH_MASTER_BOT.NONE, StateMachine.TypeActionState.OnEnter, OnEnterNone);
    }

    private void OnEnterSpawn()
    {
        m_SpawnTimer = 0.0f;
        m_Body.velocity = Vector3.zero;
    }

    private void OnUpdateSpawn()
    {
        m_SpawnTimer += Time.deltaTime;

        if(m_SpawnTimer >=SPAWN_DURATION)
        {
            m_SpawnTimer = 0.0f;
            m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
        }
    }

    /// <summary>
    /// Stops the body so the bot attacks in place, and restarts the attack loop from scratch.
    /// </summary>
    private void OnEnterAttack()
    {
        m_Body.velocity = Vector3.zero;

        if(m_AttackCoroutine != null)
        {
            StopCoroutine(m_AttackCoroutine);
        }

        m_AttackCoroutine = StartCoroutine(Attack());
    }      

    /// <summary>
    /// Keeps facing the target every frame. A dead target returns the bot to IDLE to search again,
    /// and lost contact sends it back to SEEK to close in. OnExitAttack stops the attack loop on
    /// each of these changes.
    /// </summary>
    private void OnUpdateAttack()
    {
        if(m_Target != null)
        {

            transform.LookAt(m_Target.transform.position);

            if (m_Target.IsDead())
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
            }
            else
            {
                if (!m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
                {
                    m_StateMachine.SetState(MECH_MASTER_BOT.SEEK);
                }
            }

        }
        else
        {
            
            if(m_AttackCoroutine != null)
            {
                StopCoroutine(m_AttackCoroutine);
            }

            m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
        }
    }

    private void OnExitAttack()
    {
        if (m_AttackCoroutine != null)
        {
            StopCoroutine(m_AttackCoroutine);
        }

        // Resetting the trigger keeps a pending attack from playing after the bot leaves ATTACK.
        m_Animator.ResetTrigger(ANIM_TRIGGER_ATTACK);
        m_Animator.SetBool(ANIM_PARAM_IS_IDLE, false);
    }


    /// <summary>
    /// Switches to the running animation and restarts the patrol loop, which picks a fresh patrol
    /// point on entry.
    /// </summary>
    private void OnEnterIdle()
    {
        m_Animator.SetBool(ANIM_PARAM_IS_IDLE, false);
        m_Animator.SetBool(ANIM_PARAM_IS_RUNNING, true);
        

        if(m_RandomizeCoroutine != null)
        {
            StopCoroutine(m_RandomizeCoroutine);
        }

        m_RandomizeCoroutine = StartCoroutine(RandomizeDirection());

    } 

    private void OnUpdateIdle()
    {
        // LookForTarget also stores the closest enemy in m_Target, so SEEK starts with a target.
        // Without one, the bot waits once it is within 1.5 units of its patrol point and otherwise
        // keeps moving forward.
        if(LookForTarget())
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.SEEK);
        }
        else
        {
            
            float distance = Vector3.Distance(transform.position, m_DirToGo);

            if (distance <= PATROL_ARRIVAL_TRESHOLD)
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.WAIT);
            }
            else
            {
                Patrol();
            }
        }

    }

    private void OnEnterSeek()
    {
        // Stops both the attack loop and the patrol loop so neither changes the state or the
        // facing while chasing.
        StopAllCoroutines();
    }

    private void OnUpdateSeek()
    {
        // A missing or untargetable target sends the bot back to IDLE. Touching the target starts
        // ATTACK, and otherwise the bot steers toward it each physics step.
        if(m_Target == null || (m_Target!= null && !m_Target.IsTargetable()) )
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
        }
        else
        {
            if (m_CollisionSampler.IsCollidingWith(m_Target.gameObject))
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.ATTACK);
            }
            else
            {
                GoToTarget();
            }
        }
    }

    /// <summary>
    /// Restarts the patrol loop. It picks a new point at once and, one second later, returns the
    /// bot to IDLE if it is still waiting.
    /// </summary>
    private void OnEnterWait()
    {
        if(m_RandomizeCoroutine == null)
        {
            m_RandomizeCoroutine = StartCoroutine(RandomizeDirection());
        }
        else
        {
            StopCoroutine(m_RandomizeCoroutine);
            m_RandomizeCoroutine = StartCoroutine(RandomizeDirection());
        }

        m_Body.velocity = Vector3.zero;

        m_Animator.SetBool(ANIM_PARAM_IS_RUNNING, false);
        m_Animator.SetBool(ANIM_PARAM_IS_IDLE, true);
    }


    private void OnEnterNone()
    {
        m_StateMachine.SetState(MECH_MASTER_BOT.SPAWN);
    }

    /// <summary>
    /// With coroutines stopped and no update handler, the bot stands still in its idle animation
    /// from here on unless Init runs again.
    /// </summary>
    private void OnEnterDissapear()
    {
        StopAllCoroutines();

        m_Body.velocity = Vector3.zero;

        m_Animator.SetBool(ANIM_PARAM_IS_RUNNING, false);
        m_Animator.SetBool(ANIM_PARAM_IS_IDLE, true);
    }
    /// <summary>
    /// Loops while a target is set. Each pass fires the attack trigger, waits m_BotAttackFrequency
    /// seconds (1.0 by default), then sets the idle flag again. A dead target only yields frame by
    /// frame, but OnUpdateAttack leaves ATTACK in that case, and leaving stops this loop.
    /// </summary>
    private IEnumerator Attack()
    {
        while(m_Target!=null)
        {

            if (!m_Target.IsDead())
            {
                m_Animator.SetBool(ANIM_PARAM_IS_IDLE, false);
                m_Animator.SetTrigger(ANIM_TRIGGER_ATTACK);

                 yield return new WaitForSeconds(m_Data.m_BotAttackFrequency);

                m_Animator.SetBool(ANIM_PARAM_IS_IDLE, true);
            }
            else
            {
                yield return null;
            }
        }
    }

    // to trigger with animation event
    protected void OnAttackHit()
    {
        // Damage lands here, at the animation's hit frame, not when the trigger is set. The checks
        // skip hits on a cleared or dead target.
        if (m_Target!=null &&   !m_Target.IsDead() && m_Hitdata != null)
        {
            GameAudioManager.Instance.Play3DSoundWithParent(ATTACK_SOUND, m_Target.transform, 1.0f);
            m_Target.ReceiveHit(m_Hitdata);
        
        }
    }

    // to trigger with animation event
    protected virtual void OnAttackDone()
    {
        // After a swing the bot pauses in WAIT, which returns it to IDLE and a new target search
        // one second later. A bot already in DISSAPEAR stays there.
        if(!m_StateMachine.CompareState(MECH_MASTER_BOT.DISSAPEAR))
        {
            m_StateMachine.SetState(MECH_MASTER_BOT.WAIT);
        }
    }

    // to trigger with animation event

    private void OnFirstFootStep()
    {
        // Random.Range with int bounds excludes the upper bound, so this picks an index from 0 to
        // 4 among the five clips.
        int rand = Random.Range(0, FOOTSTEP_SOUNDS.Length);
        GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[rand], transform, 1.0f);
    }

    // to trigger with animation event

    private void OnSecondFootStep()
    {
        // Same random clip pick as OnFirstFootStep.
        int rand = Random.Range(0, FOOTSTEP_SOUNDS.Length);
        GameAudioManager.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[rand], transform, 1.0f);
    }

    #endregion

    #region behavior functions

    /// <summary>
    /// Drops the target's height to 0 before LookAt, then drives the body along the new forward at
    /// m_BotSpeed units per second.
    /// </summary>
    private void GoToTarget()
    {
        Vector3 targetPos = m_Target.transform.position;
        targetPos.y = 0;

        transform.LookAt(targetPos);
     
        m_Body.velocity = m_Data.m_BotSpeed *  transform.forward;

    }

    /// <summary>
    /// Moves along transform.forward, which RandomizeDirection turned toward the patrol point. This
    /// method never turns the bot itself.
    /// </summary>
    private void Patrol()
    {

        float distance = Vector3.Distance(transform.position, m_DirToGo);

        if(distance > PATROL_TRESHOLD)
        {
            m_Body.velocity = m_Data.m_BotSpeed * transform.forward;
        }

    }

    private bool LookForTarget()
    {
        bool targetFound = false;
        // Overwrites m_Target on every call, so IDLE always takes the closest enemy within
        // m_BptDetectRange at that moment.
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_BptDetectRange);

        if(m_Target != null)
        {
            targetFound = true;
        }

        return targetFound;
    }
    
    /// <summary>
    /// Every second this picks a point within m_BotPatrolRadius of the caster, so patrols stay near
    /// the caster wherever it moves. It turns the bot toward the point and pulls the point back
    /// inside the arena when it falls outside. The loop runs until stopped, and after each pause it
    /// moves a waiting bot back to IDLE.
    /// </summary>
    private IEnumerator RandomizeDirection()
    {
        while(true)
        {
            m_DirToGo = CombatEnemyUtil.GetRandomPositionAround(m_Data.m_Caster.transform, m_Data.m_BotPatrolRadius);
            transform.LookAt(m_DirToGo);

            // clamp the pos to move too by the arena
            if(!CombatManager.Instance.IsPositionInsideArena(m_DirToGo))
            {
                m_DirToGo = CombatManager.Instance.GetClosestPositionInArenaForObject(m_Collider, m_DirToGo);
            }

            yield return new WaitForSeconds(1.0f);

            if(m_StateMachine.CompareState(MECH_MASTER_BOT.WAIT))
            {
                m_StateMachine.SetState(MECH_MASTER_BOT.IDLE);
            }
        }
    }


    /// <summary>
    /// The manager raises this event for every power, so only a matching PowerID ends the bot. This
    /// handler removes only itself; OnEnterPool removes both subscriptions later.
    /// </summary>
    private void OnPowerDurationDone(EPower aPower)
    {

        if (m_Data.GenericData.PowerID == aPower)
        {
            PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
            m_StateMachine.SetState(MECH_MASTER_BOT.DISSAPEAR);
        }
    }

    /// <summary>
    /// On a cancel of this power, drops both subscriptions and returns any PlayingFX on this object
    /// to its pool.
    /// </summary>
    private void OnPowerCanceled(EPower aPower)
    {
        if (m_Data.GenericData.PowerID == aPower)
        {
            PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
            PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
            // remove the playingFX from this

            PlayingFX fx = GetComponent<PlayingFX>();

            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }
            
        }
    }

    #endregion

    #region Pool Functions


    private void EnableCollisionSample(bool a_IsEnabled)
    {
        m_CollisionSampler.enabled = a_IsEnabled;
    }

    /// <summary>
    /// Unsubscribes from the power events, turns off contact checks and resets the rotation, so a
    /// reused bot starts unrotated.
    /// </summary>
    public void OnEnterPool()
    {
       PowerActivationManager.Instance.PowerDurationDone -= OnPowerDurationDone;
       PowerActivationManager.Instance.PowerCanceled -= OnPowerCanceled;
        EnableCollisionSample(false);
        transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
        // The sampler stays off until Init turns it on.
        EnableCollisionSample(false);
    }

    #endregion

}
