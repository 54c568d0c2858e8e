/// <summary>
/// Knights take 0 to 4 and None is 5; each mech form is six above its knight, so ClayMech is 7, and
/// Count is 11.
/// </summary>
public enum EKnightType
{
    Axl = 0,
    Clay,
    Aaron,
    Lance,
    Macy,
    None,

    AxlMech,
    ClayMech,
    AaronMech,
    LanceMech,
    MacyMech,

    Count
}
