/// <summary>
/// type of quest to determine quest pop up enum
/// </summary>
public enum EQuestType
{
	/// <summary>
	/// COUNT is 4, the number of quest types, provided every new type goes before it.
	/// </summary>
	Own,
	Collect,
	Share,
	Master,
	COUNT
}
