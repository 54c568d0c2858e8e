/// <summary>
/// Mission orders of the story missions the onboarding fail-safe completes. Orders start at 0:
/// chapter 1 holds orders 0 to 3, chapter 2 orders 4 to 14, chapter 3 starts at 15.
/// </summary>
public enum EAdventureMission
{
	MechMonsters = 0,
	MechMonsters2 = 1,
	MingleWithMonsters = 3,
	MonsterBuffet = 4,
	FinalPreparations = 5,
	HordeCamp = 6,
	RiddleCity = 7,
	HiddenPath = 8,
	RobotMonsterCrush = 9,
	DogKing = 10,
	PlantKing = 11,
	TheCauldron = 12,
	PowerDance = 13,
	BearingMonster = 14,
	TheDragonBehindTheChurch = 15
}
