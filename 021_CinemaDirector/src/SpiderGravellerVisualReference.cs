/// <summary>
/// Graveller visuals, the same mouth reference as the spider goblin.
/// </summary>
public class SpiderGravellerVisualReference : SpiderGoblinVisualReference
{
}
