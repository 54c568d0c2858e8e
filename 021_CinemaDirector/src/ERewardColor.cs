/// <summary>
/// Enum for reward colors
/// </summary>
public enum ERewardColor
{
	/// <summary>
	/// Normal comes last at 4, so the default value of 0 is Bronze.
	/// </summary>
	Bronze,
	Silver,
	Gold,
	Platinum,
	Normal
}
