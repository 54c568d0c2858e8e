/// <summary>
/// Labels memory snapshots around a scene switch and after each loading step; values run 0 to 16,
/// so Count equals 17.
/// </summary>
public enum EGlobalMemorySnapshotType
{
    BeforeSwitchingScene = 0,
    InEmptyScene,
    AfterSwitchingScene,
    AfterAllLoadingCompleted,

    AfterCombatSFXLoaded,
    AfterFightDataLoaded,
    AfterKnightsDataLoaded,
    AfterEnemiesDataLoaded,
    AfterPowersDataLoaded,
    AfterCombatIntroLoaded,

    AfterForbiddenDataLoaded,
    AfterMechGPILoaded,

    AfterCombatPoolDataLoaded,
    AfterFightLevelDataLoaded,
    AfterCombatUILoaded,
    AfterChallengeLoaded,
    
    AfterForbiddenGPILoaded,

    Count
}
