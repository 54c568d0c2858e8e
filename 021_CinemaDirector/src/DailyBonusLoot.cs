/// <summary>
/// What a daily bonus chest gave: memory bits or a blueprint.
/// </summary>
public class DailyBonusLoot
{
    public EItemType m_ItemType;
    public int m_QuantityGiven;
    public Blueprint m_BlueprintGiven;
}
