/// <summary>
/// Tiers run 0 to 4, with Count at 5.
/// </summary>
public enum EGemTier
{
    Tier1 = 0,
    Tier2,
    Tier3,
    Tier4,
    Tier5,
    Count
}
