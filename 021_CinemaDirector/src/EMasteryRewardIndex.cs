/// <summary>
/// Indexes 0 to 4 are named for 3, 6, 9, 12 and 15 powers.
/// </summary>
public enum EMasteryRewardIndex
{
    ThreePower = 0,
    SixPower,
    NinePower,
    TwelvePower,
    FifteenPower
}
