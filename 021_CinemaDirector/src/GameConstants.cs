/// <summary>
/// Shared combat constants: a pool group name, the degrees-to-radians factor, and single-layer
/// masks built by shifting 1.
/// </summary>
public static class GameConstants
{
    public const string COMBAT_SFX_POOL = FXManager.COMBAT_SPECIFIC_POOL_GROUP_NAME;
    public const float DEG_TO_RAD = UnityEngine.Mathf.Deg2Rad;
    public const int ENEMY_LAYER_MASK = 1 << LayerConstants.ENEMY;
    public const int ALLY_LAYER_MASK = 1 << LayerConstants.KNIGHT;
}
