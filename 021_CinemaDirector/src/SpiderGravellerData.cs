/// <summary>
/// Graveller data, the same fields as spider goblin data.
/// </summary>
public class SpiderGravellerData : SpiderGoblinData {
}
