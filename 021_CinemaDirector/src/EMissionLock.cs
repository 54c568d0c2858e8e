/// <summary>
/// Lock reasons: NONE 0, XP 1, or OTHER_MISSION 2.
/// </summary>
public enum EMissionLock
{
    NONE = 0,
    XP = 1,
    OTHER_MISSION = 2
}
