/// <summary>
/// NONE is 0, then CLOCKWISE 1 and COUNTER_CLOCKWISE 2.
/// </summary>
public enum EFleeDirection
{
    NONE,
    CLOCKWISE,
    COUNTER_CLOCKWISE,
}
