/// <summary>
/// Each value is the upper bound of its quest band, for example CompletedBetween4And10Quests is 10.
/// </summary>
public enum EQuestCount
{
	CompletedBetween1And3Quests = 3,
	CompletedBetween4And10Quests = 10,
	CompletedBetween11And20Quests = 20,
	CompletedBetween21And50Quests = 50,
	CompletedBetween51And100Quests = 100,
	CompletedBetween101And150Quests = 150,
	CompletedMoreThan150Quests = 200
}
