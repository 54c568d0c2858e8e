/*
 * Drives one Squirebot through a state machine whose states (Idle, Run, Turn, Follow, Attack,
 * Dash, Dissolve) share the m_State* fields as scratch storage, written on enter and read on
 * update. Idle waits a rest time and then branches on m_Params.m_Role into wandering, following or
 * pursuing, while a Dash-role bot moves only when Dash is called from Idle. Follow and Attack just
 * store a target transform that the matching states read each frame. Results go out through
 * events, and each Update also pushes the bot away from transforms listed in m_FakeCollision.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handle state, animations, sounds, effects, move or rotate
/// of the Squirebot
/// </summary>
public class SquirebotDupe : MonoBehaviour
{
    /// <summary>
    /// Animator parameter IDs are hashed once and shared by every instance, so setting bools and
    /// triggers needs no string lookup.
    /// </summary>
    public static int IS_RUNNING = Animator.StringToHash("IsRunning");
    public static int DO_STEADY_ATTACK = Animator.StringToHash("SteadyAttack");
    public static int DO_ATTACK = Animator.StringToHash("Attack");

    // States
    private enum State
    {
        Idle,
        Run,
        Follow,
        Attack,
        Turn,
        Dissolve,
        Dash
    }

    /// <summary>
    /// Movement tuning per bot, assigned by SquirebotOutcome (one set for the healer, one for the
    /// fighters); Range fields are read through Min, Max or uGetRandom.
    /// </summary>
    [Serializable]
    public class Params 
    {
        public Role m_Role;
        public Range m_IdleRestingDuration;
        public Range m_StraitRunDuration;
        public Range m_MoveSpeed;
        public AnimationCurve m_DashCurve;
        public float m_DashDuration;
        public Range m_FollowDistance;
        public AnimationCurve m_FollowSpeedCurve;
        public Range m_AttackPursuitDuration;
        /// <summary>
        /// Serves as the arrival radius for Run and Attack moves, and as the ray length that
        /// detects the arena limit while running.
        /// </summary>
        public float m_MoveDistFromTarget = 1f;
        public float m_DissolveDuration = 0.5f;
        /// <summary>
        /// Degrees per second handed to RotateAround when the bot circles a blocked attack target.
        /// </summary>
        public float m_RotationSpeed = 180f;
    }
	
	#region params
    public Transform m_Transform;
    public Animator m_Animator;
	/// <summary>
	/// Static, so all bots share one value; SquirebotOutcome sets it on activation, and an empty
	/// value silences footsteps.
	/// </summary>
	public static string FOOT_STEP_SFX = string.Empty;
    public List<Renderer> m_Renderer;
    public Params m_Params;
    // Role
    public enum Role
    {
        Confuse,
        Heal,
        Attack,
        Dash
    }
	#endregion
    #region events
    /// <summary>
    /// Each event starts with an empty delegate, so Invoke is called without a null check.
    /// </summary>
    public event Action<SquirebotDupe> OnBotDismissed = delegate { };
    public event Action<SquirebotDupe> OnDashCompleted = delegate { };
    public event Action<SquirebotDupe> OnAttackStart = delegate { };
    public event Action<SquirebotDupe> OnAttackCompleted = delegate { };
    public event Action<SquirebotDupe> OnAttackMissed = delegate { };

    /// <summary>
    /// Set when dissolving starts and cleared again when the bot is re-enabled.
    /// </summary>
    [HideInInspector]
    public bool m_IsDismissed;

    /// <summary>
    /// Transforms this bot is pushed away from in Update once they come within 2 units.
    /// </summary>
    [HideInInspector]
    public List<Transform> m_FakeCollision = new List<Transform>();

    #endregion
    #region variables
    // Actions' status
    enum ActionStatus 
    { 
        Success, 
        Failure,
        Running 
    }

    StateMachine m_SM;
    bool m_Started;

    // Collision
    Vector3 m_CollisionVector;

    // State variables
    float m_StateElapsedTime;
    float m_StateDuration;
    float m_StateSpeed;
    float m_StateDistWithTarget;
    Vector3 m_StateDirectionToFace;
    Vector3 m_StateTargetPosition;
    Vector3 m_StateStartingPosition;
    Transform m_StateTargetTransform;
    #endregion

    public Vector3 Position { get { return m_Transform.position; } }

    #region MonoBehaviour
    /// <summary>
    /// Registers the enter, exit and update callbacks for each state, so the machine is ready
    /// before Start selects Idle.
    /// </summary>
    void Awake()
    {
        if (m_SM == null)
        {
            m_SM = new StateMachine();
            m_SM.AddStates(State.Idle, OnEnterIdle, OnExitIdle, OnUpdateIdle);
            m_SM.AddStates(State.Run, OnEnterRun, OnExitRun, OnUpdateRun);
            m_SM.AddStates(State.Turn, OnEnterTurn, OnExitTurn, OnUpdateTurn);
            m_SM.AddStates(State.Dissolve, OnEnterDissolve, OnExitDissolve, OnUpdateDissolve);
            m_SM.AddStates(State.Dash, OnEnterDash, OnExitDash, OnUpdateDash);
            m_SM.AddStates(State.Follow, OnEnterFollow, OnExitFollow, OnUpdateFollow);
            m_SM.AddStates(State.Attack, OnEnterAttack, OnExitAttack, OnUpdateAttack);
        }
    }

    void Start()
    {
        m_SM.SetState(State.Idle);
        m_Started = true;
    }

    /// <summary>
    /// On the first activation OnEnable runs before Start, so m_Started turns that call into a
    /// no-op; only later re-enables reset the state to Idle, clear the dismissed flag and put
    /// _Dissolve back to 1, the start value of the dissolve lerp.
    /// </summary>
    void OnEnable()
    {
        if(!m_Started)
        {
            return;
        }

        m_SM.SetState(State.Idle);
        m_IsDismissed = false;
        FunctionUtil.uForEach(m_Renderer, (aRenderer) =>
        {
            aRenderer.material.SetFloat("_Dissolve", 1f);
        });
    }

    // State machine update
    void Update()
    {
        if(m_SM != null)
        {
            m_SM.SMUpdate();
        }
        
        // Separation sums a push away from each listed transform closer than 2 units (squared 4).
        // Pushes from closer than 1 unit count double. Example: one transform 0.5 units to the
        // right gives (-2,0,0), and a second one 1.5 units behind gives (0,0,1); their sum is
        // normalized before the move.
        if(m_FakeCollision.Count > 0)
        {
            m_CollisionVector.Set(0f, 0f, 0f);
            FunctionUtil.uForEach(m_FakeCollision, (aTransform) => 
            {
                Vector3 lVectorDiff = m_Transform.position - aTransform.position;
                float lSquareDist = lVectorDiff.sqrMagnitude;
                if (lSquareDist > 4f)
                {
                    return;
                }

                lVectorDiff.Normalize();
                // Normalize leaves a zero vector for a transform at the exact same position, so a
                // backward push of random length is used instead.
                if (lSquareDist == 0f)
                {
                    lVectorDiff = -m_Transform.forward * UnityEngine.Random.value;
                }
                else if (lSquareDist < 1f)
                {
                    lVectorDiff *= 2f;
                }

                m_CollisionVector += lVectorDiff;
            });
            // The summed push is normalized and applied at the minimum move speed, so extra
            // neighbours never speed the bot up; pushes that cancel out leave it in place.
            m_CollisionVector.Normalize();
            ActionMove(m_Transform.position + m_CollisionVector, m_Params.m_MoveSpeed.Min * Time.deltaTime);
        }
    }
    #endregion

    #region public
    public void Dismiss()
    {
        if(!m_SM.CompareState(State.Dissolve))
        {
            m_SM.SetState(State.Dissolve);
        }
    }

    /// <summary>
    /// Ignored unless the bot is idle, so a dash cannot interrupt a run, follow or attack.
    /// </summary>
    public void Dash(Vector3 aTarget)
    {
        if (m_SM.CompareState(State.Idle))
        {
            m_StateTargetPosition = aTarget;
            m_SM.SetState(State.Dash);
        }
    }

    /// <summary>
    /// Only stores the target; the Follow state reads it each frame and drops to Idle when it is
    /// null.
    /// </summary>
    public void Follow(Transform aTarget)
    {
        m_StateTargetTransform = aTarget;
    }

    /// <summary>
    /// Only stores the target; passing null makes the Attack state report a miss on its next
    /// update.
    /// </summary>
    public void Attack(Transform aTarget)
    {
        m_StateTargetTransform = aTarget;
    }

    /// <summary>
    /// Does nothing outside the Attack state; inside it, the miss is raised before the switch to
    /// Idle.
    /// </summary>
    public void AbortAttack()
    {
        if(m_SM.CompareState(State.Attack))
        {
            OnAttackMissed.Invoke(this);
            m_SM.SetState(State.Idle);
        }
    }
    #endregion

    #region state machine
    void OnEnterIdle()
    {
        m_StateDuration = FunctionUtil.uGetRandom(m_Params.m_IdleRestingDuration);
        m_StateElapsedTime = 0;
    }

    void OnUpdateIdle()
    {
        m_StateElapsedTime += Time.deltaTime;
        if(m_StateElapsedTime > m_StateDuration)
        {
            // The Dash role has no case here, so a Dash bot stays idle and checks again each frame
            // until Dash is called.
            switch(m_Params.m_Role)
            {
                case Role.Confuse:
                        m_SM.SetState(State.Run);
                    break;
                case Role.Heal:
                        m_SM.SetState(State.Follow);
                    break;
                case Role.Attack:
                        m_SM.SetState(State.Attack);
                    break;
            }
        }
    }

    void OnExitIdle()
    {
    }

    void OnEnterRun()
    {
        m_StateDuration = FunctionUtil.uGetRandom(m_Params.m_StraitRunDuration);
        m_StateElapsedTime = 0;
        m_Animator.speed = 1.8f;
        m_Animator.SetBool(IS_RUNNING, true);
    }

    void OnUpdateRun()
    {
        // A ray of length m_MoveDistFromTarget along the facing direction detects the arena limit;
        // a hit turns the bot to its right instead of moving.
        if(CheckForObstacle(m_Transform.forward, m_Params.m_MoveDistFromTarget, LayerMaskConstants.ARENA_LIMIT))
        {
            m_StateDirectionToFace = m_Transform.right;
            m_SM.SetState(State.Turn);
        }
        else
        {
            m_StateElapsedTime += Time.deltaTime;
            if (m_StateElapsedTime < m_StateDuration)
            {
                // Aims at a point one unit ahead; MoveTowards never passes its destination, so the
                // bot moves at most one unit in a frame.
                ActionMove(m_Transform.position + m_Transform.forward, m_Params.m_MoveSpeed.Max * Time.deltaTime, m_Params.m_MoveDistFromTarget);
            }
            else
            {
                // When the run time runs out, the bot reverses direction before resting again.
                m_StateDirectionToFace = -m_Transform.forward;
                m_SM.SetState(State.Turn);
            }
        }
    }

    void OnExitRun()
    {
        m_Animator.speed = 1f;
        m_Animator.SetBool(IS_RUNNING, false);
    }

    void OnEnterTurn()
    {
        // The turn is instant: the bot snaps to the stored direction and asks for Idle straight
        // away.
        m_Transform.LookAt(m_Transform.position + m_StateDirectionToFace);
        m_SM.SetState(State.Idle);
    }

    void OnUpdateTurn()
    {
    }

    void OnExitTurn()
    {
    }

    void OnEnterDissolve()
    {
        m_StateElapsedTime = 0f;
        m_IsDismissed = true;
    }

    void OnUpdateDissolve()
    {
        m_StateElapsedTime += Time.deltaTime;
        FunctionUtil.uForEach(m_Renderer, (aRenderer) =>
        {
            // The ratio elapsed/duration moves _Dissolve from 1 to -1; with a 0.5 s duration, 0.25
            // s gives 0. Lerp clamps once the ratio passes 1.
            aRenderer.material.SetFloat("_Dissolve", Mathf.Lerp(1f, -1f, m_StateElapsedTime / m_Params.m_DissolveDuration));
        });
        if (m_StateElapsedTime > m_Params.m_DissolveDuration)
        {
            // The state stays Dissolve, so this event fires on every update after the duration has
            // passed, and listeners may receive it more than once.
            OnBotDismissed.Invoke(this);
        }
    }

    void OnExitDissolve()
    {
    }

    void OnEnterDash()
    {
        m_Animator.SetTrigger(DO_STEADY_ATTACK);
        // The dash ends only when OnAttackHit raises OnDashCompleted during Dash; subscribing here
        // and unsubscribing in OnExitDash keeps this handler active only in this state.
        OnDashCompleted += OnStateDashCompleted;
        m_StateDuration = m_Params.m_DashDuration;
        m_StateElapsedTime = 0f;
        m_StateStartingPosition = m_Transform.position;
        m_Transform.LookAt(m_StateTargetPosition);
    }

    void OnUpdateDash()
    {
        m_StateElapsedTime += Time.deltaTime;
        // The curve turns the elapsed fraction into a lerp ratio between the fixed start and
        // target points, so its shape sets the dash easing; elapsed time alone never ends the
        // state.
        ActionMoveWithPrecision(m_StateStartingPosition, m_StateTargetPosition, m_Params.m_DashCurve.Evaluate(m_StateElapsedTime / m_StateDuration));
    }

    void OnStateDashCompleted(SquirebotDupe aBot)
    {
        m_SM.SetState(State.Idle);
    }

    void OnExitDash()
    {
        OnDashCompleted -= OnStateDashCompleted;
    }

    void OnEnterFollow()
    {
    }

    void OnUpdateFollow()
    {
        if(m_StateTargetTransform == null)
        {
            m_SM.SetState(State.Idle);
        }
        else
        {
            m_Transform.LookAt(m_StateTargetTransform);
            // Distances stay squared to avoid a square root. Example: FollowDistance 2..6 and
            // target 4 units away gives 16 ≥ 4, so the curve is sampled at 16/36 ≈ 0.44, and the
            // step is (MoveSpeed.Min + MoveSpeed.Max × curve) × deltaTime, stopping
            // FollowDistance.Min short of the target.
            m_StateDistWithTarget = (m_StateTargetTransform.position - m_Transform.position).sqrMagnitude;
            m_StateSpeed = 0f;
            if (m_StateDistWithTarget >= FunctionUtil.uSquared(m_Params.m_FollowDistance.Min))
            {
                m_StateSpeed = m_Params.m_FollowSpeedCurve.Evaluate(m_StateDistWithTarget / FunctionUtil.uSquared(m_Params.m_FollowDistance.Max));
                ActionMove(m_StateTargetTransform.position, (m_Params.m_MoveSpeed.Min + m_Params.m_MoveSpeed.Max *m_StateSpeed) * Time.deltaTime, m_Params.m_FollowDistance.Min);
                m_Animator.SetBool(IS_RUNNING, true);
                // The animation plays faster as the curve value rises, so the stride keeps pace
                // with the move speed.
                m_Animator.speed = 1f + m_StateSpeed;
            }
            else
            {
                m_Animator.SetBool(IS_RUNNING, false);
                m_Animator.speed = 1f;
            }
        }
    }

    void OnExitFollow()
    {
        m_Animator.SetBool(IS_RUNNING, false);
        m_Animator.speed = 1f;
    }

    void OnEnterAttack()
    {
        m_StateElapsedTime = 0f;
        m_StateDuration = FunctionUtil.uGetRandom(m_Params.m_AttackPursuitDuration);
        m_Animator.SetBool(IS_RUNNING, true);
    }

    void OnUpdateAttack()
    {
        if(m_StateTargetTransform == null)
        {
            OnAttackMissed.Invoke(this);
            m_SM.SetState(State.Idle);
        }
        else
        {
            // The target is flattened to y = 0, so the pursuit and the arrival check ignore its
            // height.
            m_StateTargetPosition.Set(m_StateTargetTransform.position.x, 0f, m_StateTargetTransform.position.z);
            m_StateElapsedTime += Time.deltaTime;
            if (m_StateElapsedTime < m_StateDuration)
            {
                m_Transform.LookAt(m_StateTargetPosition);
                // Coming within m_MoveDistFromTarget starts the swing and returns to Idle; the hit
                // itself is reported later through OnAttackHit.
                if (ActionMove(m_StateTargetPosition, m_Params.m_MoveSpeed.Max * Time.deltaTime, m_Params.m_MoveDistFromTarget) == ActionStatus.Success)
                {
                    OnAttackStart.Invoke(this);
                    m_Animator.SetTrigger(DO_ATTACK);
                    m_SM.SetState(State.Idle);
                }
                else if (CheckForObstacle(m_StateTargetPosition - m_Transform.position, 2f, LayerMaskConstants.KNIGHT))
                {
                    // When a KNIGHT-layer collider lies within 2 units toward the target, the bot
                    // circles the target instead; the sign of its offset along its own right axis
                    // picks the direction of the turn.
                    ActionRotateAround(m_StateTargetPosition, Mathf.Sign(Vector3.Dot(m_Transform.position - m_StateTargetPosition, m_Transform.right)) * m_Params.m_RotationSpeed * Time.deltaTime);
                }
            }
            else
            {
                // Running out of pursuit time counts as a miss, so the outcome can retarget.
                OnAttackMissed.Invoke(this);
                m_SM.SetState(State.Idle);
            }
        }
    }

    void OnExitAttack()
    {
        m_Animator.SetBool(IS_RUNNING, false);
    }
    #endregion

    #region Actions

    /// <summary>
    /// MoveTowards never overshoots. Success means ending within aDistanceToReach of the
    /// destination; with the default 0, only exact arrival counts.
    /// </summary>
    ActionStatus ActionMove(Vector3 aDestination, float aStep, float aDistanceToReach = 0f)
    {
        m_Transform.position = Vector3.MoveTowards(m_Transform.position, aDestination, aStep);
        if ((m_Transform.position - aDestination).sqrMagnitude <= FunctionUtil.uSquared(aDistanceToReach))
        {
            return ActionStatus.Success;
        }
        return ActionStatus.Running;
    }

    /// <summary>
    /// The position is recomputed from the start point every frame instead of stepped, so the ratio
    /// alone decides where the bot is.
    /// </summary>
    ActionStatus ActionMoveWithPrecision(Vector3 aStartPoint, Vector3 aDestination, float aRatio)
    {
        m_Transform.position = Vector3.Lerp(aStartPoint, aDestination, aRatio);
        if (aRatio >= 1f)
        {
            return ActionStatus.Success;
        }
        return ActionStatus.Running;
    }

    ActionStatus ActionRotateAround(Vector3 aRotationCenter, float aStep)
    {
        m_Transform.RotateAround(aRotationCenter, m_Transform.up, aStep);
        return ActionStatus.Running;
    }

    #endregion

    #region validation
    /// <summary>
    /// The layer enum value is cast straight to the raycast mask, and the ray starts at the bot's
    /// own position.
    /// </summary>
    bool CheckForObstacle(Vector3 aDirection, float aLenght, LayerMaskConstants aLayerMask)
    {
        Ray lRay = new Ray(m_Transform.position, aDirection);
        return Physics.Raycast(lRay, aLenght, (int)aLayerMask);
    }
    #endregion

    /// <summary>
    /// A landed swing counts as dash completion while dashing and as attack completion in every
    /// other state.
    /// </summary>
    void OnAttackHit()
    {
        if (m_SM.CompareState(State.Dash))
        {
            OnDashCompleted.Invoke(this);
        }
        else
        {
            OnAttackCompleted.Invoke(this);
        }
    }

	/// <summary>
	/// Plays the shared footstep as a 2D sound only when one has been set.
	/// </summary>
	void OnFootStep()
	{
		if(!string.IsNullOrEmpty(FOOT_STEP_SFX))
		{
			GameAudioManager.Instance.Play2DSound(FOOT_STEP_SFX);
		}
	}
}
