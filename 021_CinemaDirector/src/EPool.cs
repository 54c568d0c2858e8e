/// <summary>
/// Names of the FXManager pool groups.
/// </summary>
public static class EPool
{
    public const string CombatGeneric = FXManager.COMBAT_GENERIC_POOL_GROUP_NAME;
    public const string CombatSpecific = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
    public const string Power = FXManager.POWER_POOL_GROUP_NAME;
}
