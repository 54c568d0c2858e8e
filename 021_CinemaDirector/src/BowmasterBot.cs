/*
 * A summoned archer bot driven by a state machine with NONE, IDLE, MOVE and ATTACK. In IDLE it
 * flees when any enemy is within m_FleeDistance, and otherwise attacks once its cooldown is over.
 * MOVE walks backward, turning until the point ahead lies inside the arena, for at least the
 * minimum move time. ATTACK faces the closest enemy, raises OnShoot, restarts the cooldown and
 * returns to IDLE after the minimum attack time. The bot spawns no arrows itself; the owner reacts
 * to OnShoot and OnFootstepReady. OnExitPool must run before Init, since entering NONE plays an
 * animation on the animator fetched there. GoIdle starts the behaviour and GoOut stops it.
 */
using UnityEngine;
using BelmeZa;

public class BowmasterBot : HitableObject, IPoolableObject
{
    const string IDLE_ANIM_ID = "Bowmaster_Idle";
    const string MOVE_ANIM_ID = "Bowmaster_Move";
    const string ATTACK_ANIM_ID = "Bowmaster_Attack";

    const string OUT_TRIGGER_ID = "to_out";

    /// <summary>
    /// Child indices in m_FxReference, resolved in OnExitPool.
    /// </summary>
    const int IN_OUT_ANIMATOR_ID = 0;
    const int MAIN_ANIMATOR_ID = 1;
    const int PROJECTILE_BASE_ID = 2;

    public System.Action OnShoot;
    public System.Action OnFootstepReady;

    public FXReference m_FxReference;

    CharacterController m_Target;
    StateMachine m_StateMachine;

    Animator m_InOutAnimator;
    Animator m_MainAnimator;

    Transform m_ProjectileSpawnPoint;

    /// <summary>
    /// Counts down only while above zero, so shooting is possible again once it reaches zero or
    /// below.
    /// </summary>
    float m_Cooldown;
    float m_CurrentCooldown;
    float m_FleeDistance;
    float m_Speed;
    float m_RotationSpeed;

    float m_MinimumMoveTime;
    float m_MinimumAttackTime;
    /// <summary>
    /// Shared by MOVE and ATTACK and reset each time either state is entered.
    /// </summary>
    float m_MinimumTime;

    float m_FootstepInterval;
    float m_CurrentFootstepInterval;

    public void Init(float a_Cooldown,
        float a_FleeDistance,
        float a_Speed,
        float a_RotationSpeed,
        float a_MinimumMoveTime,
        float a_MinimumAttackTime,
        float a_FootstepInterval)
    {
        m_Cooldown = a_Cooldown;
        m_CurrentCooldown = 0;
        m_FleeDistance = a_FleeDistance;
        m_Speed = a_Speed;
        m_RotationSpeed = a_RotationSpeed;

        m_MinimumMoveTime = a_MinimumMoveTime;
        m_MinimumAttackTime = a_MinimumAttackTime;
        m_FootstepInterval = a_FootstepInterval;

        InitStateMachine();
    }

    void Update()
    {
        if (m_StateMachine != null)
        {
            // At 0.01 left with a 0.02 frame, the cooldown ends at -0.01 and stops decreasing.
            if (!CanShoot)
            {
                m_CurrentCooldown -= Time.deltaTime;
            }
            // Stays inactive until Init has created the state machine.
            m_StateMachine.SMUpdate();
        }
    }

    void FixedUpdate()
    {
        if (m_StateMachine != null)
        {
            m_StateMachine.SMFixedUpdate();
        }
    }

    void OnProjectionCollisionStart(GameObject a_CollisionGO)
    {

    }

    #region State Machine

    void InitStateMachine()
    {
        m_StateMachine = new StateMachine();

        m_StateMachine.AddState(STATE.NONE, StateMachine.TypeActionState.OnEnter, OnNoneEnter);

        m_StateMachine.AddState(STATE.IDLE, StateMachine.TypeActionState.OnEnter, OnIdleEnter);
        m_StateMachine.AddState(STATE.IDLE, StateMachine.TypeActionState.Update, OnIdleUpdate);

        m_StateMachine.AddState(STATE.MOVE, StateMachine.TypeActionState.OnEnter, OnMoveEnter);
        m_StateMachine.AddState(STATE.MOVE, StateMachine.TypeActionState.FixedUpdate, OnMoveFixedUpdate);

        m_StateMachine.AddState(STATE.ATTACK, StateMachine.TypeActionState.OnEnter, OnAttackEnter);
        m_StateMachine.AddState(STATE.ATTACK, StateMachine.TypeActionState.Update, OnAttackUpdate);

        m_StateMachine.SetState(STATE.NONE);
    }

    void OnNoneEnter()
    {
        m_MainAnimator.Play(IDLE_ANIM_ID);
    }

    void OnIdleEnter()
    {
        m_MainAnimator.Play(IDLE_ANIM_ID);
    }

    void OnIdleUpdate()
    {
        // Fleeing is checked before shooting, so an enemy in flee range blocks attacks.
        if (CombatEnemyUtil.FindEnemiesInRange(transform.position, m_FleeDistance).Count > 0)
        {
            // Clearing the target makes CustomLookAt do nothing while fleeing.
            m_Target = null;
            m_StateMachine.SetState(STATE.MOVE);
        }
        else if (CanShoot)
        {
            m_StateMachine.SetState(STATE.ATTACK);
        }
    }

    void OnMoveEnter()
    {
        m_MinimumTime = m_MinimumMoveTime;
        m_MainAnimator.Play(MOVE_ANIM_ID);

        m_CurrentFootstepInterval = 0;
    }

    void OnMoveFixedUpdate()
    {
        Vector3 projection = CreateProjection();

        // OnMoveEnter set this to 0, so the first footstep fires on the first step of MOVE and
        // then every m_FootstepInterval.
        m_CurrentFootstepInterval -= Time.fixedDeltaTime;
        if (m_CurrentFootstepInterval <= 0)
        {
            m_CurrentFootstepInterval = m_FootstepInterval;

            if (OnFootstepReady != null)
            {
                OnFootstepReady();
            }
        }

        if (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(projection))
        {
            // Picks a random turning side, then turns by m_RotationSpeed degrees per pass within
            // this one step until the point ahead is inside the arena.
            int direction = Random.value < 0.5f ? 1 : -1;
            Vector3 eulerAngles = transform.eulerAngles;

            while (!MonoSingleton<CombatManager>.Instance.IsPositionInsideArena(projection))
            {
                eulerAngles.y += m_RotationSpeed * direction;
                transform.eulerAngles = eulerAngles;

                projection = CreateProjection();
            }
        }

        if (m_MinimumTime > 0)
        {
            m_MinimumTime -= Time.fixedDeltaTime;
        }

        // Moves opposite to facing. At speed 10 with a 0.02 fixed step, that is 0.2 units.
        transform.position += transform.forward * (-1) * m_Speed * Time.fixedDeltaTime;

        // MOVE ends only when no enemy is in flee range and the minimum move time has passed.
        if (CombatEnemyUtil.FindEnemiesInRange(transform.position, m_FleeDistance).Count <= 0 && m_MinimumTime <= 0)
        {
            m_StateMachine.SetState(CanShoot ? STATE.ATTACK : STATE.IDLE);
        }
    }

    Vector3 CreateProjection()
    {
        // Looks twice one step's distance behind the bot, for example 0.4 units at speed 10 and a
        // 0.02 step.
        return transform.position + transform.forward * (-1) * (m_Speed * 2) * Time.fixedDeltaTime;
    }

    void OnAttackEnter()
    {
        m_MinimumTime = m_MinimumAttackTime;

        // Checked again because ATTACK can be entered straight from MOVE.
        if (CombatEnemyUtil.FindEnemiesInRange(transform.position, m_FleeDistance).Count > 0)
        {
            m_Target = null;
            m_StateMachine.SetState(STATE.MOVE);
        }
        else
        {
            m_Target = CombatEnemyUtil.GetClosestEnemy(transform.position);

            // Safe to call before the null check, because CustomLookAt returns when there is no
            // target.
            CustomLookAt();

            if (m_Target == null)
            {
                m_StateMachine.SetState(STATE.IDLE);
            }
            else
            {
                m_MainAnimator.Play(ATTACK_ANIM_ID);

                if (OnShoot != null)
                {
                    OnShoot();
                }

                // The cooldown restarts only when a shot was actually raised.
                m_CurrentCooldown = m_Cooldown;
            }
        }
    }

    void OnAttackUpdate()
    {
        CustomLookAt();

        // Keeps turning toward the target every frame until the minimum attack time runs out.
        if (m_MinimumTime > 0)
        {
            m_MinimumTime -= Time.deltaTime;
        }
        else
        {
            m_StateMachine.SetState(STATE.IDLE);
        }
    }

    void CustomLookAt()
    {
        if (m_Target == null)
        {
            return;
        }

        Vector3 direction = m_Target.Position - transform.position;
        // Flattening the height makes the bot turn only around the vertical axis.
        direction.y = 0;
        transform.forward = direction.normalized;
    }

    enum STATE
    {
        NONE,
        IDLE,
        MOVE,
        ATTACK
    }

    bool CanShoot
    {
        get { return m_CurrentCooldown <= 0; }
    }

    #endregion

    public void GoIdle()
    {
        m_StateMachine.SetState(STATE.IDLE);
    }

    public void GoOut()
    {
        // NONE only plays the idle animation and has no update, so the bot stops acting while the
        // exit trigger plays.
        m_StateMachine.SetState(STATE.NONE);

        m_InOutAnimator.SetTrigger(OUT_TRIGGER_ID);
    }

    #region Get/Set Methods

    public Vector3 ProjectileSpawnPoint
    {
        get { return m_ProjectileSpawnPoint.position; }
    }

    #endregion

    #region IPoolableObject Methods

    public override bool IsDead()
    {
        // The bot never dies and ignores hits, but stays targetable so enemies can aim at it.
        return false;
    }

    public override bool IsTargetable()
    {
        return true;
    }

    public override void ReceiveHit(HitData aHitData)
    {
    }

    public void OnEnterPool()
    {
        // Clearing the trigger keeps a reused bot from playing the exit again.
        m_InOutAnimator.ResetTrigger(OUT_TRIGGER_ID);

    }

    public void OnExitPool()
    {
        // The animators and spawn point are looked up again on every pool exit.
        m_InOutAnimator = m_FxReference.GetSpecificChild(IN_OUT_ANIMATOR_ID).GetComponent<Animator>();
        m_InOutAnimator.ResetTrigger(OUT_TRIGGER_ID);

        m_MainAnimator = m_FxReference.GetSpecificChild(MAIN_ANIMATOR_ID).GetComponent<Animator>();

        m_ProjectileSpawnPoint = m_FxReference.GetSpecificChild(PROJECTILE_BASE_ID).transform;

    }
    #endregion
}
