/// <summary>
/// Most values sit one above their range's top level; for example, levels 6 to 10 map to 11.
/// </summary>
public enum EGroupLevel
{
    GroupLevelUnder6 = 6,
    GroupLevelBetween6And10 = 11,
    GroupLevelBetween11And15 = 16,
    GroupLevelBetween16And25 = 26,
    GroupLevelBetween26And50 = 51,
    GroupLevelBetween51And75 = 76,
    GroupLevel76AndAbove = 77
}
