/// <summary>
/// States of a combat cube; only the active state is defined.
/// </summary>
public enum ECombatCubeState
{
    STATE_ACTIVE
}
