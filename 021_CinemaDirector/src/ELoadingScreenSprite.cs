/// <summary>
/// Sprites run from 0 to 7, with NONE last at 8.
/// </summary>
public enum ELoadingScreenSprite
{
    LOADING_MERLOK,
    LOADING_AARON,
    LOADING_CLAY,
    LOADING_LANCE,
    LOADING_MACY,
    LOADING_AXL,
    LOADING_JESTRO,
    LOADING_ARENA,
    NONE,
}
