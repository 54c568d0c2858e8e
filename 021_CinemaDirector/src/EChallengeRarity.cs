/// <summary>
/// Rarity of challenges and of the studs they reward. The values run from the rarest, GOLD at 0,
/// and index the per-rarity cost and stud tables; COMMON studs are counted by power colour.
/// </summary>
public enum EChallengeRarity
{
    GOLD,
    SILVER,
    BRONZE,
    COMMON,
    COUNT
}
