/// <summary>
/// Layer indices (the bit positions of LayerMaskConstants).
/// </summary>
public static class LayerConstants
{
    public const int DEFAULT = 0;
    public const int WATER = 4;
    public const int UI = 5;
    public const int GROUND = 10;
    public const int COMBAT_FOCUS = 11;
    public const int FORTREX = 13;
    public const int ROCK = 14;
    /// <summary>
    /// GameConstants builds ALLY_LAYER_MASK as 1 &lt;&lt; 15, which is 32768.
    /// </summary>
    public const int KNIGHT = 15;
    /// <summary>
    /// ENEMY_LAYER_MASK is 1 &lt;&lt; 16, which is 65536.
    /// </summary>
    public const int ENEMY = 16;
    public const int CROWD_CONTROLLED_CHARACTER = 17;
    public const int PROJECTILE = 18;
    public const int LOOT = 19;
    public const int ARENA_LIMIT = 20;
}
