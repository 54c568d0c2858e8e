/// <summary>
/// Vehicle parts in the order of a vehicle's part list.
/// </summary>
public enum EBlueprintVehiclePartType
{
    VehiclePart1,
    VehiclePart2,
    VehiclePart3
}
