/// <summary>
/// enum of random mission difficulty
/// </summary>
public enum ERandomMissionDifficulty
{
	/// <summary>
	/// Values run 0 to 2 from lowest to highest difficulty.
	/// </summary>
	Bronze,
	Silver,
	Gold
}
