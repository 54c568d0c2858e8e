/*
 * Drives enum-keyed states by storing, per state int, one multicast delegate for each
 * TypeActionState slot. AddState and RemoveState combine or remove handlers in a slot, creating
 * the state's array on first use. SetState runs the exit and enter handlers around the switch. The
 * owner must call SMUpdate, SMFixedUpdate and SMLateUpdate from its own Unity callbacks, and only
 * SMUpdate advances StateTimer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// States keyed by their int value, each with enter/exit/update actions. SetState runs the
/// current state's exit (NextState already set), then the new state's enter, and restarts
/// StateTimer; setting the current state again does nothing unless forced.
/// </summary>
public class StateMachineGame
{
    public enum TypeActionState
    {
        OnEnter,
        OnExit,
        Update,
        FixedUpdate,
        LateUpdate
    }

    private readonly Dictionary<int, Action[]> m_States = new Dictionary<int, Action[]>();
    /// <summary>
    /// -1 means no state yet, so the first SetState finds no exit handlers, unless some enum value
    /// converts to -1.
    /// </summary>
    private int m_CurrentState = -1;
    private int m_NextState = -1;
    private float m_StateTimer;

    public int CurrentState
    {
        get { return m_CurrentState; }
    }

    public int NextState
    {
        get { return m_NextState; }
    }

    public float StateTimer
    {
        get { return m_StateTimer; }
    }

    private Action[] GetActions(int aState)
    {
        Action[] vActions;
        if (!m_States.TryGetValue(aState, out vActions))
        {
            // One slot per TypeActionState value, indexed by its int from OnEnter 0 to LateUpdate
            // 4, so the array has 5 entries.
            vActions = new Action[Enum.GetValues(typeof(TypeActionState)).Length];
            m_States[aState] = vActions;
        }
        return vActions;
    }

    public void AddState(Enum aState)
    {
        // Convert.ToInt32 uses the enum's underlying value, so values of two enums that share a
        // number share one state.
        GetActions(Convert.ToInt32(aState));
    }

    public void AddState(Enum aState, TypeActionState aType, Action aAction)
    {
        Action[] vActions = GetActions(Convert.ToInt32(aState));
        vActions[(int)aType] += aAction;
    }

    public void RemoveState(Enum aState, TypeActionState aType, Action aAction)
    {
        Action[] vActions = GetActions(Convert.ToInt32(aState));
        // Removing a handler that was never added leaves the slot unchanged, and removing the last
        // one sets it back to null. An unknown state gets an empty entry created here.
        vActions[(int)aType] -= aAction;
    }

    public bool CompareState(Enum aState)
    {
        return m_CurrentState == Convert.ToInt32(aState);
    }

    public void SetState(Enum aState, bool aForce = false)
    {
        SetState(Convert.ToInt32(aState), aForce);
    }

    public void SetState(int aState, bool aForce = false)
    {
        if (aState == m_CurrentState && !aForce)
        {
            return;
        }
        // NextState is set before the exit handlers run, so they can see the target state;
        // afterwards it equals CurrentState.
        m_NextState = aState;
        Run(m_CurrentState, TypeActionState.OnExit);
        m_CurrentState = aState;
        // The timer is reset before OnEnter, so enter handlers see 0. A SetState called from
        // inside a handler runs its own exit and enter at once, nested inside this call.
        m_StateTimer = 0f;
        Run(m_CurrentState, TypeActionState.OnEnter);
    }

    public void SMUpdate()
    {
        // Time is added before the Update handlers run, so in the first update after entering a
        // state StateTimer already equals that frame's deltaTime.
        m_StateTimer += Time.deltaTime;
        Run(m_CurrentState, TypeActionState.Update);
    }

    public void SMFixedUpdate()
    {
        Run(m_CurrentState, TypeActionState.FixedUpdate);
    }

    public void SMLateUpdate()
    {
        Run(m_CurrentState, TypeActionState.LateUpdate);
    }

    private void Run(int aState, TypeActionState aType)
    {
        Action[] vActions;
        // A state never added, or a slot with no handler, is skipped silently.
        if (m_States.TryGetValue(aState, out vActions) && vActions[(int)aType] != null)
        {
            vActions[(int)aType]();
        }
    }
}
