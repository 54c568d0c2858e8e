/// <summary>
/// Value 3 is skipped, so KnightVehicle is 4 and Fortrex lands at 8.
/// </summary>
public enum EFortrexIntroType
{
    NoIntro,
    RandomBetweenFunnyAndFortrex,
    OnFoot,

    KnightVehicle = 4,

    FunnyFortrex,
    InsideFortrex,

    MechIntro,

    Fortrex,
}
