/// <summary>
/// Separates a single ITEM at 0 from a LOOT_TABLE at 1.
/// </summary>
public enum ELootType
{
    ITEM = 0,
    LOOT_TABLE
}
