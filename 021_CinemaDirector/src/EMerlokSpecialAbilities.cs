/// <summary>
/// Six abilities with explicit values 0 to 5, and COUNT follows as 6.
/// </summary>
public enum EMerlokSpecialAbilities
{
    MERLOK_BACKUP_PROCESS = 0,
    NEXO_POWER_RESTORATION = 1,
    SQUIREBOT_FIRMWARE_UPGRADE = 2,
    SQUIREBOT_RESTORATION = 3,
    MERLOK_FIREWALL = 4,
    REINFORCEMENT = 5,
    COUNT
}
