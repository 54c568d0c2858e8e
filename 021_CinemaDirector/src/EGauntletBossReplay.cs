/// <summary>
/// Each value is the top of its named range, so 9 to 16 replays map to GauntletReplayed9To16Times,
/// value 16.
/// </summary>
public enum EGauntletBossReplay
{
    GauntletReplayedOnce = 1,
    GauntletReplayedTwice = 2,
    GauntletReplayed3To4Times = 4,
    GauntletReplayed5To8Times = 8,
    GauntletReplayed9To16Times = 16,
    GauntletReplayed17To32Times = 32,
    GauntletReplayed33To128Times = 128,
    GauntletReplayedMoreThan129Times = 200
}
