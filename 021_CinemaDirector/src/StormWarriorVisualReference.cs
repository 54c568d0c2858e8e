/// <summary>
/// Adds no members to SkullWarriorVisualReference; it exists only as a separate type.
/// </summary>
public class StormWarriorVisualReference : SkullWarriorVisualReference
{
}
