/*
 * Serializable root of one saved game. It holds version and time-stamp metadata, the user name,
 * and nested progression, inventory, tutorial, analytics, notification, golden sheep and quest
 * parts. It also holds quest and gem ownership lists, shop counters and timers, random mission
 * data, and world-map and arena state. IsNewest compares two saves only by m_SaveTimeStamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The whole saved game: each ISavedGameDataApplicator reads and writes its own part. A new
/// instance holds every part and list, empty, and is not initialized.
/// </summary>
[Serializable]
public class SaveGameData
{
    public bool m_Initialized;
    public int m_SaveVersion;
    public int m_LastPlayedVersion;
    public long m_SaveTimeStamp;
    /// <summary>
    /// Starts as an empty string, not null.
    /// </summary>
    public string m_UserName = string.Empty;
    public List<int> m_VersionPlayed = new List<int>();

    public ProgressionSaveData m_ProgressionData = new ProgressionSaveData();
    public InventoryData m_InventoryData = new InventoryData();
    public TutorialData m_TutorialData = new TutorialData();
    public AnalyticsData m_AnalyticsData = new AnalyticsData();
    public NotifIconSaveData m_NotifIcon = new NotifIconSaveData();
    public GoldenSheepSaveData m_GoldenSheepSaveData = new GoldenSheepSaveData();
    public QuestProgressionData m_QuestProgressionData = new QuestProgressionData();

    public List<OwnedQuestData> m_OwnedQuestOwnData = new List<OwnedQuestData>();
    public List<OwnedQuestData> m_OwnedQuestCollectData = new List<OwnedQuestData>();
    public List<OwnedQuestData> m_OwnedQuestShareData = new List<OwnedQuestData>();
    public List<OwnedQuestData> m_OwnedQuestMasterData = new List<OwnedQuestData>();
    public List<OwnedGemData> m_OwnedGemData = new List<OwnedGemData>();

    public List<ShopProgressionData> m_ShopProgressionData = new List<ShopProgressionData>();
    /// <summary>
    /// Unlike most fields, this timer, m_BlueprintFlurryData and m_RandomMissionTimer start null,
    /// so readers of a fresh instance must check them.
    /// </summary>
    public PersistentTimer m_ShopRefreshTimer;
    /// <summary>
    /// Fixed-size counter arrays, with 8 slots here and 4 in the next field, all zero at first.
    /// </summary>
    public int[] m_StudsBoughtByType = new int[8];
    public int[] m_ShopItemBoughtByShopType = new int[4];
    public ShopBlueprintAnalyticCounterData[] m_BlueprintFlurryData;

    public PersistentTimer m_RandomMissionTimer;
    /// <summary>
    /// Three entries are created up front, so no slot starts null.
    /// </summary>
    public RandomMissionTimerManager.MissionFlurry[] m_RandomMissionFlurry = new RandomMissionTimerManager.MissionFlurry[3]
    {
        new RandomMissionTimerManager.MissionFlurry(), new RandomMissionTimerManager.MissionFlurry(), new RandomMissionTimerManager.MissionFlurry()
    };

    public Vector3 m_WorldMapFortrexPosition;
    public EZone m_WorldMapFortrexZone;
    public int m_CurrentArenaMissionIndex;
    public double m_ArenaResetDate;
    public bool m_NeedsToSeeWhatsNewPopup;
    public bool m_IsChapter5EndCutsceneViewed;
    public bool m_IsNex17TeaserViewed;
    public bool m_LegoIDPopupActivated;

    /// <summary>
    /// True when this save was written at the same time as aOther or later.
    /// </summary>
    public bool IsNewest(SaveGameData aOther)
    {
        // Ties count as newest on both sides: two saves with equal stamps each return true against
        // the other. aOther must not be null.
        return m_SaveTimeStamp >= aOther.m_SaveTimeStamp;
    }
}
