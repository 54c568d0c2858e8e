/// <summary>
/// Layer indices by the names the knight's input and the combat manager use (same indices as
/// LayerConstants): taps hit the enemies, moves land on the ground, walls are the arena limits.
/// </summary>
public enum ELayer
{
    WALKABLE_SURFACE = 10,
    HIT_COLLIDER = 16,
    ENEMY = 16,
    AutoTarget = 16,
    Wall = 20,
    INVISIBLEWALL = 20,
    ENV_COLLIDER = 20
}
