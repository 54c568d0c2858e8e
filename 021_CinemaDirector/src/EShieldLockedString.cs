/// <summary>
/// Crowd-control IDs that lock the knights.
/// </summary>
public static class EShieldLockedString
{
    public const string FightEnd = "FightEnd";
}
