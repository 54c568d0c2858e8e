/// <summary>
/// Adds no fields to SkullWarriorData; it exists only as a separate type.
/// </summary>
public class StormWarriorData : SkullWarriorData
{
}
