/// <summary>
/// Ranks hits from MIN 0 through WEAK, MEDIUM and STRONG to MAX 4.
/// </summary>
public enum EHitStrength
{
    MIN = 0,
    WEAK,
    MEDIUM,
    STRONG,
    MAX
}
