/// <summary>
/// Orders infection from HIGH_INFECTION at 0 down to NO_INFECTION at 3.
/// </summary>
public enum EInfectionState
{
    HIGH_INFECTION = 0,
    MEDIUM_INFECTION,
    LOW_INFECTION,
    NO_INFECTION
}
