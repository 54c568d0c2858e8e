using System;

/// <summary>
/// The state machine of weapons and a few enemies; AddStates registers a state's actions at once.
/// </summary>
public class StateMachine : StateMachineGame
{
    public void AddStates(Enum aState, Action aOnEnter = null, Action aOnExit = null, Action aOnUpdate = null, Action aOnFixedUpdate = null, Action aOnLateUpdate = null)
    {
        AddState(aState);
        AddState(aState, TypeActionState.OnEnter, aOnEnter);
        AddState(aState, TypeActionState.OnExit, aOnExit);
        AddState(aState, TypeActionState.Update, aOnUpdate);
        AddState(aState, TypeActionState.FixedUpdate, aOnFixedUpdate);
        AddState(aState, TypeActionState.LateUpdate, aOnLateUpdate);
    }
}
