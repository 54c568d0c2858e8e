/// <summary>
/// Icon kinds run from Player 0 through Mystery 6.
/// </summary>
public enum EMinimapIconType
{
    Player = 0,
    ArmorShop,
    StudShop,
    VehicleShop,
    WeeklyBoss,
    Teleporter,
    Mystery
}
