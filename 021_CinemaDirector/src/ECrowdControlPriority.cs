/// <summary>
/// Ordered crowd-control kinds, numbered 1 through 7 between MIN (0) and MAX (8).
/// </summary>
public enum ECrowdControlPriority {
    MIN = 0,

    BLIND,
    FEARED,
    STUNNED,
    MAGNETIZED,      
    KNOCKED_IN_AIR,
    TRAPPED_IN_TORNADO,
    ANIMATION_STOPPED,

    MAX,
}
