/// <summary>
/// The character stats that equipment and power modifiers raise.
/// </summary>
public enum ECharacterStatsType
{
    None,
    Attack,
    Defense,
    HitPoint,
    Speed,
    CriticalChance,
    MemoryBitDropModifier,
    XPModifier
}
