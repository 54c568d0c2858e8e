/// <summary>
/// Kinds of blueprint: one for equipment, one for a vehicle.
/// </summary>
public enum EBlueprintType
{
    Equipment,
    Vehicle
}
