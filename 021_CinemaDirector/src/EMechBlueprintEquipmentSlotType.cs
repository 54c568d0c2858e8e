/// <summary>
/// Four mech slots, Arms 0 through Legs 3, with Count at 4.
/// </summary>
public enum EMechBlueprintEquipmentSlotType
{
    Arms = 0,
    Weapon,
    Torso,
    Legs,
    Count
}
