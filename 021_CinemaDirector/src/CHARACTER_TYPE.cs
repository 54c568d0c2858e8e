/// <summary>
/// NONE comes first, so it is the zero default of unset fields.
/// </summary>
public enum CHARACTER_TYPE
{
    NONE,
    KNIGHT,
    KNIGHT_MECH,
    ENEMY
}
