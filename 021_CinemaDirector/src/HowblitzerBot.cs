/*
 * A pooled bot summoned by a power patrols around its caster, chases the closest enemy in
 * detection range and, once close, flashes to blind every enemy within the blind radius. Init must
 * run each time the bot is taken into use: it subscribes to the power manager's duration-done and
 * canceled events, builds the blind effect data and sets the state machine to NONE, which passes
 * straight on to SPAWN. Unity's Update and FixedUpdate then drive the state machine. The usual
 * loop is SPAWN (2 s), IDLE patrol, SEEK, FLASH, WAIT, then a coroutine returns to IDLE after 1 s
 * and to SEEK after the blind cooldown. When the power ends the bot enters DISSAPEAR, and
 * OnEnterPool removes both event handlers.
 */
using BelmeZa;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the Howblitzer bot that moved towards an enemy doing flashes on it.
/// </summary>
public class HowblitzerBot : UnityBehaviour, IPoolableObject
{
    private const string FLASH_SOUND = "Howblitzer_Flash_SFX";

    /// <summary>
    /// Added to the target collider's radius to get the distance at which SEEK switches to FLASH; a
    /// capsule radius of 0.5 gives a flash within 3.5 units.
    /// </summary>
    private const float FLASH_OFFSET = 3.0f;
    private const float PATROL_ARRIVAL_TRESHOLD = 1.5f;
    /// <summary>
    /// IDLE switches to WAIT inside this distance, and it equals PATROL_ARRIVAL_TRESHOLD, so
    /// Patrol's own distance check always passes while IDLE is running.
    /// </summary>
    private const float PATROL_TRESHOLD = 1.5f;
    /// <summary>
    /// SEEK switches to FLASH at collider radius plus FLASH_OFFSET (at least 3), which comes before
    /// this distance for any non-negative radius.
    /// </summary>
    private const float ATTACK_GOTO_TRESHOLD = 1.5f;

    /// <summary>
    /// Position and direction from which the flash FX plays.
    /// </summary>
    public Transform m_FlashTransform;

    private HowblitzerData m_Data;

    private StateMachine m_StateMachine;
    /// <summary>
    /// Set by LookForTarget during IDLE only; SEEK and FLASH act on whatever it holds at that time.
    /// </summary>
    private CharacterController m_Target = null;

    private Animator m_Animator;
    private Rigidbody m_Body;

    /// <summary>
    /// Holds a patrol destination point rather than a direction; RandomizeDirection picks it with y
    /// set to 0, and IDLE measures the bot's distance to it.
    /// </summary>
    private Vector3 m_DirToGo;
    private Collider m_Collider;

    private BlindEffectData m_EffectData;
    /// <summary>
    /// Enemies caught by the last flash, kept so OnPowerCanceled can end their blind effects.
    /// </summary>
    private List<CharacterController> m_Enemies;
    /// <summary>
    /// Radius of the target's collider, captured when SEEK is entered.
    /// </summary>
    private float m_AttackTreshold;
    private float m_SpawnTimer;

    /// <summary>
    /// Cleared when FLASH is entered and set again only after WaitAndChangeState has waited the
    /// blind cooldown, so IDLE does not seek in the meantime.
    /// </summary>
    private bool m_CanFlash;

    /// <summary>
    /// Handle to the running patrol coroutine, so that StopRandomizeDirection can stop it.
    /// </summary>
    private Coroutine m_RandomizeDirectionRoutine;

    private readonly string[] FOOTSTEP_SOUNDS =
    {
        "MechMaster_Footstep01_SFX",
        "MechMaster_Footstep02_SFX",
        "MechMaster_Footstep03_SFX",
        "MechMaster_Footstep04_SFX",
        "MechMaster_Footstep05_SFX"
    };

    public void Init(HowblitzerData aData, Vector3 aSpawnPos)
    {
        // These subscriptions are removed again in OnEnterPool and in the two handlers below.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone += OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
        m_CanFlash = true;

        m_Data = aData;

        m_EffectData = new BlindEffectData();
        // The blind duration is scaled by the power colour through PowerUtil.GetEffect.
        m_EffectData.m_Duration = PowerUtil.GetEffect(m_Data.m_BlindDuration, m_Data.GenericData.PowerColor);
        m_EffectData.m_PowerColor = m_Data.GenericData.PowerColor;
        m_EffectData.m_Caster = m_Data.m_Caster;
        m_EffectData.m_PowerElement = m_Data.GenericData.m_PowerElement;

        m_AttackTreshold = 0.0f;
        m_SpawnTimer = 0.0f;

        m_Animator = GetComponent<Animator>();
        m_Body = GetComponent<Rigidbody>();
        m_Collider = GetComponent<Collider>();
        m_DirToGo = Vector3.zero;

        // The state machine is built only once per instance; later Inits only reset it to NONE,
        // whose enter handler moves on to SPAWN and restarts the spawn delay.
        if (m_StateMachine == null)
        {
            InitStateMachine();
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.NONE);
        }
        else
        {
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.NONE);
        }
    }

    private void FixedUpdate()
    {
        // Null until the first Init; IDLE and SEEK handlers run on FixedUpdate.
        if (m_StateMachine != null)
        {
            m_StateMachine.SMFixedUpdate();
        }
    }

    private void Update()
    {
        // Only SPAWN registers an Update handler, so this drives the spawn timer.
        if (m_StateMachine != null)
        {
            m_StateMachine.SMUpdate();
        }
    }

    /// <summary>
    /// FLASH has enter and exit handlers but no update; WAIT, DISSAPEAR and NONE have enter
    /// handlers only.
    /// </summary>
    private void InitStateMachine()
    {
        m_StateMachine = new StateMachine();
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.SPAWN, StateMachine.TypeActionState.OnEnter, OnEnterSpawn);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.SPAWN, StateMachine.TypeActionState.Update, OnUpdateSpawn);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.FLASH, StateMachine.TypeActionState.OnEnter, OnEnterFlash);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.FLASH, StateMachine.TypeActionState.OnExit, OnExitFlash);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.IDLE, StateMachine.TypeActionState.OnEnter, OnEnterIdle);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.IDLE, StateMachine.TypeActionState.FixedUpdate, OnUpdateIdle);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.SEEK, StateMachine.TypeActionState.OnEnter, OnEnterSeek);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.SEEK, StateMachine.TypeActionState.FixedUpdate, OnUpdateSeek);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.WAIT, StateMachine.TypeActionState.OnEnter, OnEnterWait);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.DISSAPEAR, StateMachine.TypeActionState.OnEnter, OnEnterDissapear);
        m_StateMachine.AddState(HOWBLITZER_BOT_STATE.NONE, StateMachine.TypeActionState.OnEnter, OnEnterNone);
    }

    #region State machine
    private void OnEnterSpawn()
    {
        m_SpawnTimer = 0.0f;
        m_Body.velocity = Vector3.zero;
    }

    private void OnUpdateSpawn()
    {
        m_SpawnTimer += Time.deltaTime;
        // Time.deltaTime is summed, so at 60 fps the bot leaves SPAWN after about 120 frames.
        if (m_SpawnTimer >= 2.0f)
        {
            m_SpawnTimer = 0.0f;
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.IDLE);
        }
    }

    private void OnEnterFlash()
    {
        m_CanFlash = false;

        m_Body.velocity = Vector3.zero;
        // Faces the target along the full vector between the two positions, height difference
        // included.
        m_Body.transform.forward = m_Target.transform.position - transform.position;

        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_FlashFX, m_FlashTransform.position, m_FlashTransform.forward, 2.0f, "Power");
        // Every enemy within m_BlindRadius is affected, not only the target.
        m_Enemies = CombatEnemyUtil.GetEnemiesInRange(transform.position, m_Data.m_BlindRadius);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FLASH_SOUND, transform, 1.0f, 0);

        for (int i = 0; i < m_Enemies.Count; ++i)
        {
            BlindEffect blindE = m_Enemies[i].AddStatusEffect<BlindEffect>(m_Data.GenericData.PowerColor);
            // When AddStatusEffect returns null, that enemy gets no blind data.
            if (blindE != null)
                blindE.Init(m_EffectData);
        }

        m_StateMachine.SetState(HOWBLITZER_BOT_STATE.WAIT);
        StopCoroutine(WaitAndChangeState());
        // The coroutine returns the bot to IDLE after 1 s and to SEEK after m_BlindCD more; with
        // the default 3 s, SEEK resumes 4 s after the flash.
        StartCoroutine(WaitAndChangeState());
    }

    private IEnumerator WaitAndChangeState()
    {
        yield return new WaitForSeconds(1.0f);
        m_StateMachine.SetState(HOWBLITZER_BOT_STATE.IDLE);
        yield return new WaitForSeconds(m_Data.m_BlindCD);
        // If m_Target is null at this point, OnUpdateSeek sends the bot straight back to IDLE.
        m_StateMachine.SetState(HOWBLITZER_BOT_STATE.SEEK);
        m_CanFlash = true;
    }

    private void OnExitFlash()
    {
        m_Animator.SetBool("IsIdle", false);
    }

    private void OnEnterIdle()
    {
        m_Animator.SetBool("IsIdle", false);
        m_Animator.SetBool("IsRunning", true);

        // Stops any earlier patrol routine before starting a new one, so only one keeps picking
        // points.
        StopRandomizeDirection();
        m_RandomizeDirectionRoutine = StartCoroutine(RandomizeDirection());
    }

    private void OnUpdateIdle()
    {
        LookForTarget();
        // Changes to SEEK and returns, so the patrol check below does not run this tick.
        if (m_CanFlash && m_Target != null)
        {
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.SEEK);
            return;
        }

        // At the patrol point the bot waits; RandomizeDirection's next pick brings it back to
        // IDLE.
        float dist = Vector3.Distance(transform.position, m_DirToGo);
        if (dist <= PATROL_TRESHOLD)
        {
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.WAIT);
            return;
        }

        Patrol();
    }

    private void OnEnterSeek()
    {
        // Stops the patrol routine so that it no longer turns the bot toward patrol points during
        // the chase.
        StopRandomizeDirection();

        if (m_Target != null)
        {
            SphereCollider sphereCollider = m_Target.Collider as SphereCollider;
            // Uses the sphere radius when the target has a sphere collider, otherwise the capsule
            // radius; with no target the previous threshold stays.
            if (sphereCollider == null)
            {
                CapsuleCollider capsuleCollider = m_Target.Collider as CapsuleCollider;
                m_AttackTreshold = capsuleCollider.radius;
            }
            else
            {
                m_AttackTreshold = sphereCollider.radius;
            }
        }
    }

    private void OnUpdateSeek()
    {
        if (m_Target == null)
        {
            // IDLE looks for a target again.
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.IDLE);
            return;
        }

        var targetDist = Vector3.Distance(transform.position, m_Target.transform.position);
        if (targetDist <= (m_AttackTreshold + FLASH_OFFSET))
        {
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.FLASH);
            return;
        }

        GoToTarget();
    }

    /// <summary>
    /// The patrol coroutine keeps running through WAIT and is what returns the bot to IDLE.
    /// </summary>
    private void OnEnterWait()
    {
        m_Body.velocity = Vector3.zero;
        m_Animator.SetBool("IsRunning", false);
        m_Animator.SetBool("IsIdle", true);
    }

    private void OnEnterNone()
    {
        m_StateMachine.SetState(HOWBLITZER_BOT_STATE.SPAWN);
    }

    /// <summary>
    /// Stopping all coroutines ends both the patrol routine and the flash cooldown routine, so
    /// neither moves the bot out of DISSAPEAR.
    /// </summary>
    private void OnEnterDissapear()
    {
        StopAllCoroutines();
        m_Body.velocity = Vector3.zero;
        m_Animator.SetBool("IsRunning", false);
        m_Animator.SetBool("IsIdle", true);
    }

    #endregion

    #region animator funcs
    /// <summary>
    /// Animation event handlers; Random.Range with int bounds excludes the maximum, giving an index
    /// from 0 to 4.
    /// </summary>
    private void OnFirstFootStep()
    {
        int i = UnityEngine.Random.Range(0, FOOTSTEP_SOUNDS.Length);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[i], transform, 1.0f, 0);
    }

    private void OnSecondFootStep()
    {
        int i = UnityEngine.Random.Range(0, FOOTSTEP_SOUNDS.Length);
        MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(FOOTSTEP_SOUNDS[i], transform, 1.0f, 0);
    }
    #endregion

    private void GoToTarget()
    {
        if (m_Target != null)
        {
            float dist = Vector3.Distance(transform.position, m_Target.transform.position);
            // Inside this distance the velocity is left as it is.
            if (dist > ATTACK_GOTO_TRESHOLD)
            {
                Vector3 targetPos = m_Target.transform.position;
                // The look point is flattened to y 0 before the bot turns toward it.
                targetPos.y = 0;

                m_Body.transform.LookAt(targetPos);
                m_Body.velocity = m_Data.m_BotSpeed * transform.forward;
            }
        }
    }

    /// <summary>
    /// Relies on RandomizeDirection having already turned the bot toward m_DirToGo; this method
    /// only sets the velocity along the bot's forward direction.
    /// </summary>
    private void Patrol()
    {
        float dist = Vector3.Distance(transform.position, m_DirToGo);
        if (dist > PATROL_ARRIVAL_TRESHOLD)
        {
            m_Body.velocity = m_Data.m_BotSpeed * transform.forward;
        }
    }

    private void LookForTarget()
    {
        // Closest enemy within the detection range, or null when none is found.
        m_Target = CombatEnemyUtil.GetClosestEnemyInRange(transform.position, m_Data.m_BptDetectRange);
    }

    private void StopRandomizeDirection()
    {
        if (m_RandomizeDirectionRoutine != null)
        {
            StopCoroutine(m_RandomizeDirectionRoutine);
            m_RandomizeDirectionRoutine = null;
        }
    }

    /// <summary>
    /// Every second it picks a new point around the caster within the patrol radius, pulls it into
    /// the arena when it falls outside, and turns the bot to face it. A bot waiting at the old
    /// point is sent back to IDLE.
    /// </summary>
    private IEnumerator RandomizeDirection()
    {
        while (true)
        {
            m_DirToGo = CombatEnemyUtil.GetRandomPositionAround(m_Data.m_Caster.transform, m_Data.m_BotPatrolRadius, 0.0f, 0.7f);
            if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(m_DirToGo))
            {
                m_DirToGo = MonoSingleton<CombatManager>.Instance.GetClosestPositionInArenaForObject(m_Collider, m_DirToGo);
            }

            m_DirToGo.y = 0;
            m_Body.transform.LookAt(m_DirToGo);

            yield return new WaitForSeconds(1.0f);

            if (m_StateMachine.CompareState(HOWBLITZER_BOT_STATE.WAIT))
            {
                m_StateMachine.SetState(HOWBLITZER_BOT_STATE.IDLE);
            }
        }
    }

    private void OnPowerDurationDone(EPower aPower)
    {
        // Only the duration-done handler is removed here; the canceled handler stays until
        // OnEnterPool.
        if (m_Data.GenericData.PowerID == aPower)
        {
            MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
            m_StateMachine.SetState(HOWBLITZER_BOT_STATE.DISSAPEAR);
        }
    }

    /// <summary>
    /// For this bot's power, it ends the blind effect on each enemy from the last flash, removes
    /// both handlers and returns the bot's PlayingFX to its pool.
    /// </summary>
    private void OnPowerCanceled(EPower aPower)
    {
        if (m_Data.GenericData.PowerID == aPower)
        {
            if (m_Enemies != null)
            {
                for (int i = 0; i < m_Enemies.Count; i++)
                {
                    BlindEffect blindE = m_Enemies[i].GetComponent<BlindEffect>();
                    if (blindE != null)
                        blindE.EndEffect();
                }
            }

            MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
            MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;

            var fx = GetComponent<PlayingFX>();
            if (fx != null)
            {
                fx.AddToPool();
                fx = null;
            }

        }
    }

    public void OnEnterPool()
    {
        // Removing a handler that is no longer subscribed leaves a C# event unchanged, so this is
        // harmless after the handlers above have run.
        MonoSingleton<PowerActivationManager>.Instance.PowerDurationDone -= OnPowerDurationDone;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
        transform.rotation = Quaternion.identity;
    }

    public void OnExitPool()
    {
    }
}
