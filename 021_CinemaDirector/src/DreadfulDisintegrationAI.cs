/*
 * Drives a floating spirit through a loop of idle, travel, haunt and drain states, with a final
 * end state, using a StateMachine that Init fills with enter, exit and update handlers for each
 * State. Init must run before Start, because Start and OnEnable use the state machine with no null
 * check. One state hands data to the next through the nullable m_Param fields: they are written
 * before ChangeState, and the next enter handler reads and clears them. The owning power feeds it
 * through the delegates in Params and through Haunt and End.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DreadfulDisintegrationAI : MonoBehaviour
{
    /// <summary>
    /// Idle waits, Travel flies to a point, Haunt spirals around a target while rising, Drain plays
    /// the drain animation and effect, and End only fires the end trigger.
    /// </summary>
    public enum State
    {
        Idle,
        Travel,
        Haunt,
        Drain,
        End
    }

    //
    // PUBLIC
    //

    [Serializable]
    public class Params
    {
        /// <summary>
        /// In Travel, the distance at which the destination counts as reached. It is compared
        /// squared.
        /// </summary>
        public float m_DistanceFromTarget;
        /// <summary>
        /// In Haunt, the largest distance to the destination at which the spiral starts; anything
        /// farther sends the spirit back to Idle.
        /// </summary>
        public float m_MaxDistanceToHaunt;
        /// <summary>
        /// Spin in degrees per second around the target during Haunt. It is scaled by
        /// m_SpinSpeedAcceleration.
        /// </summary>
        public float m_BaseSpinSpeed;
        public float m_DrainDuration;

        /// <summary>
        /// Each Range is sampled with FunctionUtil.uGetRandom when a state starts. A haunt trip
        /// uses only m_DefaultTravelDuration.Min, so its length is fixed.
        /// </summary>
        public Range m_IdleRestingDuration;
        public Range m_DefaultTravelDuration;
        public Range m_DefaultHauntDuration;

        /// <summary>
        /// Each curve is sampled with the state's elapsed/duration ratio. The rotation curve blends
        /// heading from 0 (start forward) to 1 (facing the goal), and the sucked-in curve scales
        /// the orbit radius.
        /// </summary>
        public AnimationCurve m_RotationSpeedCurve;
        public AnimationCurve m_SpinSpeedAcceleration;
        public AnimationCurve m_SuckedInAcceleration;

        /// <summary>
        /// These three delegates are set at runtime by the owning power, which clears them again
        /// when it finishes.
        /// </summary>
        [HideInInspector] public Func<Vector3, Vector3> m_GetRoamingPosition;
        [HideInInspector] public Action<CharacterController> m_ApplyDrainEffect;
        [HideInInspector] public Func<Vector3> m_GetDrainLookAtPoint;
    }

    [ReadOnly]
    public State        m_CurrentState;
    public Transform    m_Transform;
    public Animator     m_Animator;
    public List<Renderer> m_Renderer;

    public Params       m_Params;

    /// <summary>
    /// Checked by Idle once its rest ends. Haunting wins over Roaming, and if both are false the
    /// spirit stays in Idle.
    /// </summary>
    public bool         Roaming         = true;
    public bool         Haunting        = false;

    //
    // PRIVATE
    //

    private StateMachine    m_SM;
    private bool            m_Started;

    // 
    // Temp variables
    // (Avoid allocations)

    private State           m_StateNextState;
    private int             m_StateSign;
    private float           m_StateDuration;
    private float           m_StateElapsedTime;
    private float           m_StateRatio;
    private float           m_StateStep;
    private float           m_StateRadius;
    private float           m_StateHeight;
    private Vector3         m_StateDestination;
    private Vector3         m_StateDirection;
    private Quaternion      m_StateRotation;
    private float           m_StateDistanceAtStart;
    private Vector3         m_StateDirectionAtStart;

    //
    // Animator States Constant
    //

    static int TRIGGER_LOOP_TO_DRAIN = Animator.StringToHash("LoopToDrain");
    static int TRIGGER_DRAIN_TO_LOOP = Animator.StringToHash("DrainToLoop");
    static int TRIGGER_TO_END = Animator.StringToHash("ToEnd");

    //
    // Params
    //

    private State? m_ParamStateNextState;
    private int? m_ParamStateSign;
    private float? m_ParamStateDuration;
    private Vector3? m_ParamStateDestination;
    /// <summary>
    /// Not cleared when read, so it keeps the last haunt target until the next haunt overwrites it.
    /// </summary>
    private CharacterController m_ParamStateTarget;

    private CharacterController m_Target = null;

    /// <summary>
    /// A null character is ignored, so Haunting stays as it was. The request is only acted on when
    /// Idle's rest ends.
    /// </summary>
    public void Haunt(CharacterController aCharacter)
    {
        if (aCharacter != null)
        {
            m_Target = aCharacter;
            Haunting = true;
        }
    }

    public void End()
    {
        ChangeState(State.End);
    }

    public void Init()
    {
        if (m_SM == null)
        {
            m_SM = new StateMachine();
            m_SM.AddStates(State.Idle, OnEnterIdle, OnExitIdle, OnUpdateIdle, null, null);
            m_SM.AddStates(State.Travel, OnEnterTravel, OnExitTravel, OnUpdateTravel, null, null);
            m_SM.AddStates(State.Haunt, OnEnterHaunt, OnExitHaunt, OnUpdateHaunt, null, null);
            m_SM.AddStates(State.Drain, OnEnterDrain, OnExitDrain, OnUpdateDrain, null, null);
            m_SM.AddStates(State.End, OnEnterEnd, OnExitEnd, OnUpdateEnd, null, null);
        }
    }

    private void Start()
    {
        m_SM.SetState(State.Idle);
        m_Started = true;
    }

    private void OnEnable()
    {
        if(!m_Started)
        {
            return;
        }

        m_SM.SetState(State.Idle);
    }

    private void Update()
    {
        if (m_SM != null)
        {
            m_SM.SMUpdate();
        }
    }

    /// <summary>
    /// Use this instead of m_SM.SetState so m_CurrentState stays in sync.
    /// </summary>
    private void ChangeState(State aState)
    {
        m_SM.SetState(aState);
        m_CurrentState = aState;
    }

    //
    // STATE Idle
    //

    private void OnEnterIdle()
    {
        m_StateDuration = FunctionUtil.uGetRandom(m_Params.m_IdleRestingDuration);
        m_StateElapsedTime = 0.0f;
    }

    private void OnUpdateIdle()
    {
        m_StateElapsedTime += Time.deltaTime;

        if (m_StateElapsedTime > m_StateDuration)
        {
            if (Haunting)
            {
                Haunting = false;
                m_ParamStateTarget = m_Target;
                m_ParamStateDestination = m_Target.transform.position;
                // Travel is given the target position at this moment. Haunt re-reads the target's
                // live position when it begins.
                m_ParamStateDuration = m_Params.m_DefaultTravelDuration.Min;
                m_ParamStateNextState = State.Haunt;
                ChangeState(State.Travel);
            }
            else if (Roaming)
            {
                // Roaming trips go back to Idle, so the spirit rests and then picks a new roaming
                // point.
                m_ParamStateDestination = m_Params.m_GetRoamingPosition.Invoke(m_Transform.position);
                m_ParamStateDuration = FunctionUtil.uGetRandom(m_Params.m_DefaultTravelDuration);
                m_ParamStateNextState = State.Idle;
                ChangeState(State.Travel);
            }
        }
    }

    private void OnExitIdle()
    {
    }

    //
    // STATE Travel
    //

    private void OnEnterTravel()
    {
        if(m_ParamStateDuration == null || m_ParamStateDestination == null)
        {
            ChangeState(State.Idle);
            return;
        }

        m_StateElapsedTime = 0.0f;

        m_StateDirectionAtStart = m_Transform.forward;
        m_StateDuration = m_ParamStateDuration.Value;
        m_ParamStateDuration = null;
        m_StateDestination = m_ParamStateDestination.Value;
        m_ParamStateDestination = null;

        m_StateNextState = m_ParamStateNextState != null ? m_ParamStateNextState.Value : State.Idle;
        m_ParamStateNextState = null;

        m_StateRadius = 1.0f;

        // With a target, the offset radius becomes the target's visual radius, so the spirit aims
        // at the target's side rather than its center.
        if (m_ParamStateTarget != null)
        {
            var reference = m_ParamStateTarget.GetComponent<CharacterVisualReference>();

            if(reference != null)
            {
                m_StateRadius = reference.Radius;
            }
        }

        // Compares the distance to the points one unit left and right of the destination
        // to pick which side to pass on; the sign also sets the later spin direction.
        var left = ((m_StateDestination - m_Transform.right) - m_Transform.position).sqrMagnitude;
        var right = ((m_StateDestination + m_Transform.right) - m_Transform.position).sqrMagnitude; 
        
        // Example: when the point to the right is closer, left > right, so the sign is 1 and the
        // spirit aims at destination + right*radius. In Haunt the same sign gives a spin angle of
        // -baseSpin, so the orbit direction matches the side it came in on.
        m_StateSign = left > right ? 1 : -1; // choose the closest position

        m_StateRadius = m_StateRadius * m_StateSign;
    }

    private void OnUpdateTravel()
    {
        // Recomputed every frame from the current right vector, because the side offset turns as
        // the spirit turns.
        m_StateDirection = (m_StateDestination + m_Transform.right * m_StateRadius) - m_Transform.position;
        m_StateElapsedTime += Time.deltaTime;
        m_StateRatio = m_StateElapsedTime / m_StateDuration;

        ActionRotateTowards(m_StateDirectionAtStart, m_StateDirection, m_Params.m_RotationSpeedCurve.Evaluate(m_StateRatio));

        if (m_StateRatio < 1.0f)
        {
            // Speed is the remaining distance over the remaining time, so it arrives on schedule.
            // Example: 6 units left with 2 s to go gives 3 units/s. After the duration runs out,
            // it moves the full remaining distance per second.
            m_StateStep = m_StateDirection.magnitude / (m_StateDuration - m_StateElapsedTime);
        }
        else
        {
            m_StateStep = m_StateDirection.magnitude;
        }

        ActionMoveForward(m_StateStep * Time.deltaTime);

        // Destination and sign go on to the next state; Haunt reads both and falls back to Idle
        // without them.
        if (m_StateRatio > 1.0f || m_StateDirection.sqrMagnitude < m_Params.m_DistanceFromTarget.uSquared() )
        {
            m_ParamStateDestination  = m_StateDestination;
            m_ParamStateSign = m_StateSign;
            ChangeState(m_StateNextState);
        }
    }

    private void OnExitTravel()
    {
    }

    //
    // STATE Haunt
    //

    private void OnEnterHaunt()
    {
        if (m_ParamStateDestination == null || m_ParamStateSign == null)
        {
            ChangeState(State.Idle);
            return;
        }

        m_StateElapsedTime = 0.0f;
        m_StateDuration = m_Params.m_DefaultHauntDuration.uGetRandom();
        m_StateDestination = m_ParamStateDestination.Value;
        m_ParamStateDestination = null;
        m_StateSign = m_ParamStateSign.Value;
        m_ParamStateSign = null;

        // Without a target, the spiral's top height is the destination's y. With a target, it is 2
        // units above the target's overhead point, and the center becomes the target's current
        // position.
        m_StateHeight = m_StateDestination.y;

        if(m_ParamStateTarget != null)
        {
            m_StateHeight = m_ParamStateTarget.VisualReference.OverheadTransform.position.y + 2;
            m_StateDestination = m_ParamStateTarget.transform.position;
        }

        m_StateDistanceAtStart = (m_StateDestination - m_Transform.position).magnitude;

        if(m_StateDistanceAtStart > m_Params.m_MaxDistanceToHaunt)
        {
            ChangeState(State.Idle);
        }
    }

    private void OnUpdateHaunt()
    {
        // if there is a target, follow it !
        if(m_ParamStateTarget != null)
        {
            m_StateDestination  = m_ParamStateTarget.transform.position;
        }

        m_StateElapsedTime += Time.deltaTime;
        m_StateRatio = m_StateElapsedTime / m_StateDuration;

        // linear stuff
        m_StateDirection = m_Transform.position.uSetY(m_StateDestination.y) - m_StateDestination;
        m_StateDirection.Normalize();

        // spin !!
        m_StateRotation = Quaternion.AngleAxis(-m_StateSign * m_Params.m_BaseSpinSpeed * m_Params.m_SpinSpeedAcceleration.Evaluate(m_StateRatio) * Time.deltaTime, Vector3.up);
        m_StateDirection = m_StateRotation * m_StateDirection;

        // Orbit radius is distanceAtStart times the sucked-in curve. World y rises linearly from 0
        // to m_StateHeight over the duration; for example, a height of 4 at ratio 0.5 gives y = 2.
        m_Transform.position = (m_StateDestination + m_StateDirection * m_StateDistanceAtStart * m_Params.m_SuckedInAcceleration.Evaluate(m_StateRatio)).uSetY(m_StateHeight * m_StateRatio);
        // Looks at the point one more rotation step along the orbit, so the spirit faces its
        // direction of travel.
        m_Transform.LookAt((m_StateDestination + (m_StateRotation * m_StateDirection) * m_StateDistanceAtStart * m_Params.m_SuckedInAcceleration.Evaluate(m_StateRatio)).uSetY(m_StateHeight * m_StateRatio));

        if (m_StateRatio >= 1.0f)
        {
            ChangeState(State.Drain);
        }
    }

    private void OnExitHaunt()
    {
    }

    //
    // STATE Drain
    //

    private void OnEnterDrain()
    {
        m_Animator.SetTrigger(TRIGGER_LOOP_TO_DRAIN);
        m_StateDuration = m_Params.m_DrainDuration;
        m_StateElapsedTime = 0.0f;

        // Drain Fx here (bone fx)
        if(m_Params.m_ApplyDrainEffect != null)
        {
            // m_ParamStateTarget is whatever the last haunt set. It may be null, and the owning
            // power's callback skips a null character.
            m_Params.m_ApplyDrainEffect.Invoke(m_ParamStateTarget);
        }

        if(m_Params.m_GetDrainLookAtPoint != null)
        {
            m_StateDestination = m_Params.m_GetDrainLookAtPoint.Invoke();
            // Points the spirit toward the position the callback returns, which the owning power
            // supplies as the combat camera position.
            m_Transform.LookAt(m_StateDestination);
        }
    }

    private void OnUpdateDrain()
    {
        m_StateElapsedTime += Time.deltaTime;

        if (m_StateElapsedTime > m_StateDuration)
        {
            ChangeState(State.Idle);
        }
    }

    private void OnExitDrain()
    {
        // Fires on any exit from Drain, including a switch to End, so the animator always gets
        // back to its loop.
        m_Animator.SetTrigger(TRIGGER_DRAIN_TO_LOOP);
    }

    //
    // STATE End
    //

    private void OnEnterEnd()
    {
        // No transition leaves End in this class. Only OnEnable, after Start has run, puts the
        // machine back in Idle.
        m_Animator.SetTrigger(TRIGGER_TO_END);
    }

    private void OnUpdateEnd()
    {
    }

    private void OnExitEnd()
    {
    }

    //
    // ACTIONS
    //

    // Return true if done
    private bool ActionMoveForward(float aStep)
    {
        // Ensure step is positive
        m_Transform.position = Vector3.MoveTowards(m_Transform.position, m_Transform.position + m_Transform.forward * Mathf.Max(1.0f, aStep), aStep);

        return false;
    }

    // Return true if done
    private bool ActionRotateTowards(Vector3 aOrigin, Vector3 aDirection, float aRatio)
    {
        aDirection.Normalize();
        // Blends the start heading toward the normalized goal direction. At ratio 0 it keeps the
        // start heading; at 1 it faces the goal.
        m_Transform.LookAt(m_Transform.position + Vector3.Lerp(aOrigin, aDirection, aRatio));

        return aRatio >= 1.0f;
    }

    private Vector3 GetRandomPosition(Vector3 aOrigin)
    {
        // Offsets are only positive: x and z grow by 0 to 20, y by 0 to 3.
        aOrigin.Set(aOrigin.x + UnityEngine.Random.value * 20, aOrigin.y + UnityEngine.Random.value * 3, aOrigin.z + UnityEngine.Random.value * 20);

        return aOrigin;
    }
}
