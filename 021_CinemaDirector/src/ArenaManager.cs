using System;
using UnityEngine;

/// <summary>
/// Progression of the weekly arena event. The week has seven days, fought in order: the mission
/// index is the next day to fight (8 once all are won) and the available index is the last day
/// unlocked so far. The server gives the week's reset date and its featured boss.
/// </summary>
[Serializable]
public class ArenaManager : ISavedGameDataApplicator
{
    public const int DAY_COUNT = 7;

    public enum EBattleState
    {
        None,
        InBattle,
        AfterBattle
    }

    /// <summary>
    /// The enemies the next arena battle preloads.
    /// </summary>
    [Serializable]
    public class ArenaPreloadingData
    {
        public EEnemy m_CurrentWeakEnemy;
        public EEnemy m_CurrentRegularEnemy;
        public EEnemy m_CurrentStrongEnemy;
        public EEnemy m_CurrentFeaturedEnemy;
    }

    public int m_CurrentArenaMissionIndex = 1;
    public int m_AvailableArenaMissionIndex = 1;
    /// <summary>
    /// Boss indexes are 1-based into the rotation.
    /// </summary>
    public int m_CurrentArenaBossIndex = 1;
    public int m_CurrentlyEngagedArenaBossIndex = 1;
    public EBattleState m_BattleState = EBattleState.None;
    public bool m_LastBattleWon;
    public bool m_EventHasReset;
    public bool m_WeeklyEventScreenFirstTimeOpen = true;
    public bool m_GoldenClayMechEnabled;
    public bool m_ForceArenaBossDebug;
    public PersistentTimer m_ArenaResetTimer = new PersistentTimer("ArenaResetTimer");
    public ArenaPreloadingData m_ArenaPreloadingData = new ArenaPreloadingData();
    /// <summary>
    /// Reset date of the week in progress, in milliseconds since the Unix epoch; 0 before any.
    /// </summary>
    public double m_ArenaResetDate;

    private ArenaData m_ArenaData;

    public event Action OnArenaReset;

    public ArenaData ArenaData { get { return m_ArenaData; } }
    public bool ShowArenaScreenUponEnteringWorldMap { get; set; }
    public EEnemy CurrentArenaFeaturedEnemy { get; set; }

    public EMissionDifficulty CurrentArenaDifficulty
    {
        get { return m_ArenaData.m_DifficultyByDay[DayIndex(m_CurrentArenaMissionIndex, m_ArenaData.m_DifficultyByDay.Length)]; }
    }

    public void Init(ArenaData aArenaData)
    {
        m_ArenaData = aArenaData;
        m_CurrentArenaMissionIndex = 1;
        m_AvailableArenaMissionIndex = 1;
        m_ArenaResetDate = 0;
        m_BattleState = EBattleState.None;
    }

    /// <summary>
    /// Rarity of a day's chest; aDay is 1-based and clamped to the table.
    /// </summary>
    public ERarity GetChestRarity(int aDay)
    {
        return m_ArenaData.m_ChestRarityByDay[DayIndex(aDay, m_ArenaData.m_ChestRarityByDay.Length)];
    }

    private static int DayIndex(int aDay, int aLength)
    {
        return Mathf.Clamp(aDay - 1, 0, aLength - 1);
    }

    /// <summary>
    /// Called when the battle of the current day starts; the engaged boss is kept for the result.
    /// </summary>
    public void SetBattle()
    {
        m_BattleState = EBattleState.InBattle;
        m_CurrentlyEngagedArenaBossIndex = m_CurrentArenaBossIndex;
        m_LastBattleWon = false;
    }

    /// <summary>
    /// A win moves on to the next day.
    /// </summary>
    public void SetBattleResult(bool aWon)
    {
        m_BattleState = EBattleState.AfterBattle;
        m_LastBattleWon = aWon;
        if (aWon)
        {
            m_CurrentArenaMissionIndex++;
        }
    }

    /// <summary>
    /// Picks one weak, one regular and one strong enemy at random from the arena spawns, plus the
    /// featured boss.
    /// </summary>
    public void ChooseEnemiesToPreload()
    {
        for (int i = 0; i < m_ArenaData.m_RandomArenaSpawnCategory.Length; i++)
        {
            RandomArenaSpawnCategory category = m_ArenaData.m_RandomArenaSpawnCategory[i];
            EEnemy enemy = category.m_Spawn[UnityEngine.Random.Range(0, category.m_Spawn.Length)].m_Enemy;
            switch (category.m_EnemyStrength)
            {
                case EEnemyStrength.WEAK: m_ArenaPreloadingData.m_CurrentWeakEnemy = enemy; break;
                case EEnemyStrength.REGULAR: m_ArenaPreloadingData.m_CurrentRegularEnemy = enemy; break;
                case EEnemyStrength.STRONG: m_ArenaPreloadingData.m_CurrentStrongEnemy = enemy; break;
            }
        }
        m_ArenaPreloadingData.m_CurrentFeaturedEnemy = CurrentArenaFeaturedEnemy;
    }

    /// <summary>
    /// Asks the server for the week's reset date and boss, then restarts the reset countdown from
    /// the server clock. Days unlock as the week goes: with D whole days left the available index
    /// is min(7, 9 - D). A new week restarts at day 1, or, during a battle, is flagged in
    /// m_EventHasReset for the weekly screen to apply. With aNotify, OnArenaReset is raised once
    /// the data is applied. Failures leave everything as it is.
    /// </summary>
    public void GetWeeklyEventDataFromServer(bool aNotify)
    {
        CloudServices.Instance.GetWeeklyEventData((result, nextReset, bossId) =>
        {
            if (result != EAsyncResult.SUCCESS)
            {
                return;
            }
            CloudServices.Instance.GetTime((resultTime, serverTime) =>
            {
                if (resultTime != EAsyncResult.SUCCESS)
                {
                    return;
                }
                TimeSpan remainingTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(nextReset) - serverTime;
                m_ArenaResetTimer.Reset();
                m_ArenaResetTimer.Start(remainingTime);
                m_AvailableArenaMissionIndex = Mathf.Min(DAY_COUNT - remainingTime.Days + 2, DAY_COUNT);

                if (nextReset != m_ArenaResetDate)
                {
                    m_ArenaResetDate = nextReset;
                    if (m_BattleState == EBattleState.None)
                    {
                        m_CurrentArenaMissionIndex = 1;
                    }
                    else
                    {
                        m_EventHasReset = true;
                    }
                }

                if (!m_ForceArenaBossDebug && bossId >= 1 && bossId <= m_ArenaData.m_FeaturedEnemyRotation.Length)
                {
                    m_CurrentArenaBossIndex = bossId;
                    CurrentArenaFeaturedEnemy = m_ArenaData.m_FeaturedEnemyRotation[bossId - 1].m_Enemy;
                    m_ArenaPreloadingData.m_CurrentFeaturedEnemy = CurrentArenaFeaturedEnemy;
                }

                if (aNotify && OnArenaReset != null)
                {
                    OnArenaReset();
                }
            });
        });
    }

    public void ApplyFromSaveGameData(SaveGameData aSaveData)
    {
        m_CurrentArenaMissionIndex = Mathf.Max(1, aSaveData.m_CurrentArenaMissionIndex);
        m_ArenaResetDate = aSaveData.m_ArenaResetDate;
    }

    public void ApplyToSaveGameData(SaveGameData aSaveData)
    {
        aSaveData.m_CurrentArenaMissionIndex = m_CurrentArenaMissionIndex;
        aSaveData.m_ArenaResetDate = m_ArenaResetDate;
    }

    /// <summary>
    /// The save of the later week wins; within the same week the further day wins.
    /// </summary>
    public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData)
    {
        SaveGameData kept = aLocalSaveData;
        if (aCloudSaveData.m_ArenaResetDate > aLocalSaveData.m_ArenaResetDate
            || (aCloudSaveData.m_ArenaResetDate == aLocalSaveData.m_ArenaResetDate && aCloudSaveData.m_CurrentArenaMissionIndex > aLocalSaveData.m_CurrentArenaMissionIndex))
        {
            kept = aCloudSaveData;
        }
        aMergedSaveData.m_CurrentArenaMissionIndex = kept.m_CurrentArenaMissionIndex;
        aMergedSaveData.m_ArenaResetDate = kept.m_ArenaResetDate;
    }
}
