/// <summary>
/// LEFT is 0 and RIGHT is 1; COUNT is 2 and NONE is -1.
/// </summary>
public enum EGemEquipSlot
{
    NONE = -1,
    LEFT,
    RIGHT,
    COUNT,
}
