/// <summary>
/// Picks the stat a modifier targets, with None at -1 for neither.
/// </summary>
public enum EEquipmentStatModifierCategory
{
    None = -1,

    Defense = 0,
    Attack,
}
