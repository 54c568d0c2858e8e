/// <summary>
/// Knight equipment slots, used as indexes into the per-slot progression lists. Mech blueprints
/// reuse these slots under other part names.
/// </summary>
public enum EBlueprintEquipmentSlotType
{
    Helmet,
    ShoulderPads,
    Armor,
    Weapon,
    Count
}
