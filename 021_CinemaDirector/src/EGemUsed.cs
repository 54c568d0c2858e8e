/// <summary>
/// Five colours have five tiers each, so colour index times five plus tier index gives the value;
/// for example, BlueTier3 is 2*5+2=12.
/// </summary>
public enum EGemUsed
{
    RedTier1,
    RedTier2,
    RedTier3,
    RedTier4,
    RedTier5,

    GreenTier1,
    GreenTier2,
    GreenTier3,
    GreenTier4,
    GreenTier5,

    BlueTier1,
    BlueTier2,
    BlueTier3,
    BlueTier4,
    BlueTier5, 

    WhiteTier1,
    WhiteTier2,
    WhiteTier3,
    WhiteTier4,
    WhiteTier5,

    YellowTier1,
    YellowTier2,
    YellowTier3,
    YellowTier4,
    YellowTier5
}
