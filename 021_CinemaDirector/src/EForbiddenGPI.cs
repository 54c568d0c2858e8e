/// <summary>
/// Seven kinds with explicit values, from Acid 0 to Rot 6.
/// </summary>
public enum EForbiddenGPI
{
    Acid = 0,
    Cosmic = 1,
    Fire = 2,
    Lightning = 3,
    Magic = 4,
    Quake = 5,
    Rot = 6,
}
