/// <summary>
/// Graveller spider: all behaviour comes unchanged from the spider goblin.
/// </summary>
public class SpiderGraveller : SpiderGoblin {
}
