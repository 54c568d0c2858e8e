/// <summary>
/// Sixteen economy event sources numbered 0 to 15; with no None member, the default value 0 means
/// KnightUpgradeScreen.
/// </summary>
public enum EEconomyEventLocation
{
	KnightUpgradeScreen,
	EndBattleMissionLootTable,
	EndBattleMissionData,
	EndBattleMissionChest,
	LootInsideBattle,
	LootOnWorldMap,
	TouchPointVideo,        
	PowerQuestCompletion,
	DailyBonusCompletion,
	TutorialStep,
	LoadSaveGame,
	CheatMenu,
	DebugNex,
	Crafting,
	Quest,
	Shop
}
