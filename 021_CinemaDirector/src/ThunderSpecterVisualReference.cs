/// <summary>
/// Fire wraith visual reference variant that adds no fields.
/// </summary>
public class ThunderSpecterVisualReference : FireWraithVisualReference
{
}
