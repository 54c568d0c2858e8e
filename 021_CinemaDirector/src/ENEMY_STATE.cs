/// <summary>
/// States run from 2 to 9, leaving 0 and 1 unused, and COUNT lands at 10.
/// </summary>
public enum ENEMY_STATE
{
    VORTEXSPAWNING = 2,
    ZAP_SPAWNING,
    SPAWNING,
    HURT,
    CROWD_CONTROLLED,
    KO,
    FLEE,
    FALL,
    COUNT
}
