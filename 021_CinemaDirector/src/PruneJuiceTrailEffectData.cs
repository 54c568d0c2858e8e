/// <summary>
/// Empty subclass of SourStrikeTrailEffectData that keeps all of its settings unchanged.
/// </summary>
public class PruneJuiceTrailEffectData : SourStrikeTrailEffectData
{
}
