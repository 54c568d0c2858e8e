/// <summary>
/// The explicit values 0 and 2 leave 1 unused.
/// </summary>
public enum ENextWaveCondition
{
    KILL_ALL_ENEMIES = 0,
    RELENTLESS_CROWD = 2
}
