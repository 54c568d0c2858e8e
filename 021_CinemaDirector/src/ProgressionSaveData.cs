/*
 * Serializable bundle of general progression: XP, party, missions, unlocks, cutscenes, daily
 * studs, challenges and daily bonus. It also holds nested save objects for powers, equipment,
 * garage, zones, power quests and bosses. Every list and nested object is created with the
 * instance, so a fresh save starts with no nulls there.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ProgressionSaveData
{
    public int m_EarnedXP;
    public bool m_IsChargeAttackUnlocked;
    public List<EKnightType> m_PlayerParty = new List<EKnightType>();
    public int m_HighestCompletedMissionOrder;
    public List<int> m_CompletedMissionIdList = new List<int>();
    public List<EKnightType> m_UnlockCharacter = new List<EKnightType>();
    public List<int> m_MonstroxMissionZapped = new List<int>();
    public int m_LastScanType;
    public bool m_TVPowerRewardReceived;
    public DateTime m_DeviceDateTime;
    public int m_StudSpawnDay;
    public int m_StudSpawned;
    public int m_StudType;
    public bool m_SonarDailyTutoShown;
    public List<WatchedCutscene> m_CutsceneWatched = new List<WatchedCutscene>();
    public int m_LastDayPlayed;
    public int m_CurrentChestFromRarityCycle;
    /// <summary>
    /// A list of int lists, one inner list per stored entry, starting with no entries.
    /// </summary>
    public List<List<int>> m_ChallengeSaveList = new List<List<int>>();
    public List<bool> m_ChallengeRewardCompletionSaveList = new List<bool>();
    /// <summary>
    /// Starts at -1, before any chest index has been stored.
    /// </summary>
    public int m_DailyBonusChoosedChest = -1;
    /// <summary>
    /// Created with a fixed name rather than left null, so every new save carries its own timer
    /// under that name.
    /// </summary>
    public PersistentTimer m_DailyBonusTimer = new PersistentTimer("DailyBonusTimer");
    public bool m_DailyBonusTutorialDone;

    public PowerProgressionSaveData m_PowerProgression = new PowerProgressionSaveData();
    public EquipmentProgressionSaveData m_EquipmentProgression = new EquipmentProgressionSaveData();
    public GarageProgressionSaveData m_GarageProgression = new GarageProgressionSaveData();
    public ZoneProgressionSaveData m_ZoneProgression = new ZoneProgressionSaveData();
    public PowerQuestProgressionSaveData m_PowerQuestProgressionSaveData = new PowerQuestProgressionSaveData();
    public BossProgressionSaveData m_BossProgression = new BossProgressionSaveData();
}
