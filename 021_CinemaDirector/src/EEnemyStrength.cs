/// <summary>
/// Ranks enemy strength from WEAK at 0 up to BOSS at 4.
/// </summary>
public enum EEnemyStrength
{
    WEAK = 0,
    REGULAR,
    STRONG,
    UNIQUE,
    BOSS
}
