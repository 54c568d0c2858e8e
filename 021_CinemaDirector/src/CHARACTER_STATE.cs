/// <summary>
/// Base states of every character's state machine; subclasses number their own states from 2 on.
/// </summary>
public enum CHARACTER_STATE
{
    IDLE,
    MOVE
}
