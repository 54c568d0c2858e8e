/// <summary>
/// Names of the events sent through the Messenger.
/// </summary>
public static class EventConstants
{
    public const string ON_COMBAT_END = "OnCombatEnd";
}
