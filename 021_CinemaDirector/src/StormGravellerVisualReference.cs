/// <summary>
/// Adds no behaviour; it only gives StormGraveller its own visual reference type.
/// </summary>
public class StormGravellerVisualReference : GloblinCombustorVisualReference
{
}
