/// <summary>
/// Sound Effect Enum
/// </summary>
public enum ESFX
{
	/// <summary>
	///  Play when click a button
	/// </summary>
	ButtonClick,
	/// <summary>
	///  Play when slider is draged
	/// </summary>
	Slider,
	/// <summary>
	/// for sfx special usage
	/// </summary>
	Special,
	/// <summary>
	/// Play when Battlespec is shown
	/// </summary>
	FightStart,
	/// <summary>
	/// the sound for signaling a negation
	/// </summary>
	NegationButtonClick,
	/// <summary>
	/// for default use
	/// </summary>
	None,
	/// <summary>
	/// Play when Open a loot chests, scan powerchip
	///</summary>
	Loot,
	/// <summary>
	/// Use it when Upgrade Equipment
	///</summary>
	Upgrade_Equipment,
	/// <summary>
	/// Play when open a challenge chests, win challenge mission
	/// </summary>
	LootChallenge,
	/// <summary>
	/// Play when challenge mission condition failed
	/// </summary>
	ChallengeFailedCheck,
}
