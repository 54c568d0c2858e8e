/// <summary>
/// States of the charging knight clone (StunningShowmanshipClone).
/// </summary>
public enum CHARGE_KNIGHTCLONE_STATE
{
    INITIALISATION,
    IDLE,
    SEEK,
    ATTACK,
    DESPAWN
}
