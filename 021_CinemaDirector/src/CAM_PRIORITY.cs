/// <summary>
/// Priority of a combat camera move; a move only replaces one of the same or a lower priority.
/// </summary>
public enum CAM_PRIORITY
{
    LOW,
    MEDIUM
}
