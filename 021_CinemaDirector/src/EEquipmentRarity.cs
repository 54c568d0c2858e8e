/// <summary>
/// Ranks equipment rarity as Common 0, Rare 1, Legendary 2.
/// </summary>
public enum EEquipmentRarity
{
    Common,
    Rare,
    Legendary
}
