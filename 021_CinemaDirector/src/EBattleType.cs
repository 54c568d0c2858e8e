/// <summary>
/// Kind of battle a mission is. The order matters: every type after BOSS_MINIBOSS_DEFEAT uses the
/// combo powers, and every type after COMBO is a mech battle. The values from 0 index the
/// per-type briefing tables.
/// </summary>
public enum EBattleType
{
    NONE = -1,
    EASY,
    REGULAR,
    HARD,
    BOSS,
    BOSS_GAUNTLET,
    DAILY,
    WEEKLY_BOSS,
    BOSS_MINIBOSS_DEFEAT,
    ARENA,
    COMBO,
    MECH_EASY,
    MECH_REGULAR,
    MECH_HARD,
    MECH_FORBIDDEN
}
