/// <summary>
/// How a battle ended, as reported to the battle analytics (logged by name).
/// </summary>
public enum EBattleResult
{
	Win,
	Lose,
	Quit,
	QuitTryPower
}
