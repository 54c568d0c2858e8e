/// <summary>
/// Numbers twenty powers from 0 to 19, so EPOWER_COUNT, placed after them, equals 20, the number of
/// powers.
/// </summary>
public enum EForbiddenPower
{
    RAVAGING_ROT = 0,
    METAL_MORPHOSIS,
    BLAZING_BURN,
    THUNDERING_THRASH,
    SCREAMING_SHATTER,
    RELENTLESS_RUST,
    COLLAPSING_CRUMBLE,
    CORRUPTING_CRUSH,
    DEVASTATING_DECAY,
    DEVIOUS_DEMOLITION,
    DREADFUL_DISINTEGRATION,
    AWESOME_ANNIHILATION,
    AGING_ANTILIFE,
    VICIOUS_VOLTAGE,
    HORRIBLE_HUNGER,
    SHOCKING_SCARE,
    MALICIOUS_MELTING,
    EVIL_EVAPORATE,
    VOLCANIC_VENGEANCE,
    WRECKING_WRATH,

    EPOWER_COUNT
}
