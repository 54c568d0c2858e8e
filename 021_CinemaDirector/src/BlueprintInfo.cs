/// <summary>
/// A tally of blueprints of one item id, as kept for the earned and spent lists.
/// </summary>
[System.Serializable]
public class BlueprintInfo
{
    public string m_ItemId;
    public uint m_Count;

    public BlueprintInfo(string aItemId, uint aCount)
    {
        m_ItemId = aItemId;
        m_Count = aCount;
    }
}
