/// <summary>
/// NONE is 0, and the six actions take 1 to 6.
/// </summary>
public enum EFLAMA_ULTIMATE_ACTION
{
    NONE,
    FIRE_HAMMER_1,
    FIRE_HAMMER_3,
    ICE_DRAGON,
    HAMMER_BOMB,
    FIRE_CYCLONE,
    SLIME_BLAST
}
