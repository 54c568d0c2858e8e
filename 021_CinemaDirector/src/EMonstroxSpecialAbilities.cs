/// <summary>
/// Six abilities with explicit values 0 to 5, and COUNT follows as 6.
/// </summary>
public enum EMonstroxSpecialAbilities
{
    MONSTROX_VIRUS = 0,
    COPY_PASTE = 1,
    CRITTER_FIRMWARE_UPGRADE = 2,
    BACKUP = 3,
    VIRULENCE = 4,
    SYSTEM_HACK = 5,
    COUNT
}
