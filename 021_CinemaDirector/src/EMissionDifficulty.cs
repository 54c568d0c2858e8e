/// <summary>
/// Difficulty steps with explicit values, from VERY_EASY 0 up to VERY_HARD 4.
/// </summary>
public enum EMissionDifficulty
{
    VERY_EASY = 0,
    EASY = 1,
    NORMAL = 2,
    HARD = 3,
    VERY_HARD = 4
}
