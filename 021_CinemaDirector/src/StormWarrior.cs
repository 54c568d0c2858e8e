/// <summary>
/// Behaves the same as SkullWarrior under its own type.
/// </summary>
public class StormWarrior : SkullWarrior
{
}
