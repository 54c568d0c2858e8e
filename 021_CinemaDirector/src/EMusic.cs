/// <summary>
/// Identifies music tracks by int value: InFortexMenuMusic is 0, the other tracks run from 3 to 39,
/// and two control values sit at the top of the int range.
/// </summary>
public enum EMusic
{
    InFortexMenuMusic,
    /// <summary>
    /// Setting 3 here leaves 1 and 2 unused; inserting a member anywhere below shifts the value of
    /// every later track.
    /// </summary>
    JestroFight = 3,
    BeastMasterFight,
    FlamaBattleMusic,
    InWorldMap,
    FriendScan,
    KnightoniaBattleMusic,
    KnightoniaInBetweenBattleMusic,
    AurumvilleBattleMusic,
    AurumvilleInBetweenBattleMusic,
    WastelandsBattleMusic,
    WastelandsInBetweenBattleMusic,
    WhiparellaBattleMusic,
    Cutscene01Music,
    CreepyMusic,
    CreepyBossMusic,
    SquireBotAMusic,
    SquireBotBMusic,
    SquireBotCMusic,
    SquireBotDMusic,
    SquireBotEMusic,
    SquireMiniGameMusic,
    GeneralMagmarBattleMusic,
    LavalandsBattleMusic,
    LavalandsInBetweenBattleMusic,
    LavariaBattleMusic,
    MoldronBattleMusic,
    RocklandsBattleMusic,
    RocklandsInBetweenBattleMusic,
    MoldronBattleMusicIntro,
    InsideFortrex_InBetweenBattleMusic,
    InsideFortrex_BattleMusic,
    JestroVehicleBattleMusic,
    MonstroxSpooky_Music,
    ForbiddenMissionBattleMusic,
    ForbiddenMissionInBetweenBattleMusic,
    OnboardingBattleMusic,
    OnboardingInBetweenBattleMusic,

    /// <summary>
    /// StopForCutscene and NONE stay at int.MaxValue - 1 and int.MaxValue however many tracks are
    /// added.
    /// </summary>
    StopForCutscene = int.MaxValue - 1,
    NONE = int.MaxValue,
}
