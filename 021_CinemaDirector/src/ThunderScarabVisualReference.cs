/// <summary>
/// Lava beetle visual reference variant that adds no fields.
/// </summary>
public class ThunderScarabVisualReference : LavaBeetleVisualReference
{
}
