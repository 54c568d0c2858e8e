/*
 * Memory bit reward settings and the rules that read them. Chest, elite and boss drop tables are
 * indexed by the current mission difficulty, then by a mission-type column, and finally by the
 * current chest rarity. Squirebot death drops skip the rarity step, and touchpoint, squirebot hit
 * and golden sheep rewards are inclusive random ranges. Mission type comes from the
 * CombatManager's battle type, and chest rarity comes from the LootManager, so both singletons
 * must be ready before any per-mission count is read.
 */
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class MemoryBitLootData : ScriptableObject
{
    [Header("Memory Bits Value By Color :")]
    public MemoryBitData[] m_Memorybits;

    [Header("Touch Point Reward : Random between Min and Max")]
    public RangeInt m_TouchpointDropRate;

    [Header("Combat Chest")]
    public MemoryBitDropInfo[] m_CombatChestDropRate;

    [Header("Unlucky Squirebot")]
    public MemoryBitSingleDropInfo[] m_UnluckySquirebotDeathDropRate;
    public RangeInt m_UnluckySquirebotHitDropRate;

    [Header("Elite (mini boss)")]
    public MemoryBitDropInfo[] m_EliteDropRate;
    
    [Header("Boss")]
    public MemoryBitDropInfo[] m_BossDropRate;

    [Header("Golden Sheed FTW!!!")]
    public RangeInt m_GoldenSheepReward;

    [Header("WeeklyEvent Chest Reward")]
    public List<int> m_WeeklyEventChest;

    /// <summary>
    /// Selects which per-mission column of a drop info entry is read.
    /// </summary>
    public enum EMissionType
    {
        KNIGHT,
        MECH,
        FORBIDDEN,
        ARENA
    }

    /// <summary>
    /// Return the quantity of memory bits you will get with the tresholds
    /// </summary>
    /// <param name="aChestIndex">Index of the wanted treshold</param>
    /// <returns>Quantity</returns>
    public int GetWeeklyEventChestMemoryCount(int aChestIndex)
    {
        // An empty list gives 0. Out-of-range indexes are clamped: with entries {10, 20, 30},
        // index -1 gives 10 and index 5 gives 30.
        if (m_WeeklyEventChest.Count <= 0)
        {
            return 0;
        }

        if (aChestIndex < 0)
        {
            return m_WeeklyEventChest[0];
        }
        else if (aChestIndex >= m_WeeklyEventChest.Count)
        {
            return m_WeeklyEventChest[m_WeeklyEventChest.Count - 1];
        }

        return m_WeeklyEventChest[aChestIndex];
    }

    public int GetArenaChestMemoryCount()
    {
        // Reads m_CombatChestDropRate, the same table as combat chests; the arena column is chosen
        // through GetMissionType.
        return GetMemoryBitDropCount(m_CombatChestDropRate);
    }

    public int GetCombatChestMemoryCount()
    {
        return GetMemoryBitDropCount(m_CombatChestDropRate);
    }

    public int GetUnluckySquirebotDeathMemoryCount()
    {
        return GetUnluckySquirebotMemoryBitDrop(m_UnluckySquirebotDeathDropRate);
    }

    public int GetUnluckySquirebotHitMemoryCount()
    {
        // Random.Range with ints excludes its max, so the +1 makes Max inclusive; Min 2 and Max 5
        // yield 2 to 5.
        return Random.Range(m_UnluckySquirebotHitDropRate.Min, m_UnluckySquirebotHitDropRate.Max + 1);
    }

    public int GetEliteMemoryCount()
    {
        return GetMemoryBitDropCount(m_EliteDropRate);
    }

    public int GetBossMemoryCount()
    {
        return GetMemoryBitDropCount(m_BossDropRate);
    }

    public int GetGoldenSheepMemoryCount()
    {
        // Same inclusive range as the squirebot hit reward.
        return Random.Range(m_GoldenSheepReward.Min,m_GoldenSheepReward.Max+1);
    }

    private int GetUnluckySquirebotMemoryBitDrop(MemoryBitSingleDropInfo[] aDropInfo)
    {
        // The difficulty enum value is used directly as the array row.
        int difficultyIndex = (int)MonoSingleton<CombatManager>.Instance.MissionData.MissionDifficulty;
        int missionDropInfo;

        // Each mission type reads its own column of that row, and the default branch reads the
        // forbidden column.
        switch (GetMissionType(MonoSingleton<CombatManager>.Instance.MissionData.BattleType))
        {
            case EMissionType.KNIGHT:
                missionDropInfo = aDropInfo[difficultyIndex].m_KnightMission;
                break;
            case EMissionType.MECH:
                missionDropInfo = aDropInfo[difficultyIndex].m_MechMission;
                break;
            case EMissionType.FORBIDDEN:
                missionDropInfo = aDropInfo[difficultyIndex].m_ForbiddenMission;
                break;
            case EMissionType.ARENA:
                missionDropInfo = aDropInfo[difficultyIndex].m_ArenaMission;
                break;
            default:
                missionDropInfo = aDropInfo[difficultyIndex].m_ForbiddenMission;
                break;
        }

        return missionDropInfo;
    }

    /// <summary>
    /// After choosing the row and column the same way as the squirebot lookup, this picks the
    /// bronze, silver or gold quantity from the chest rarity.
    /// </summary>
    private int GetMemoryBitDropCount(MemoryBitDropInfo[] dropInfo)
    {
        int difficultyIndex = (int)MonoSingleton<CombatManager>.Instance.MissionData.MissionDifficulty;
        QuantityFromRarity missionDropInfo;

        switch (GetMissionType(MonoSingleton<CombatManager>.Instance.MissionData.BattleType))
        {
            case EMissionType.KNIGHT:
                missionDropInfo = dropInfo[difficultyIndex].m_KnightMission;
                break;
            case EMissionType.MECH:
                missionDropInfo = dropInfo[difficultyIndex].m_MechMission;
                break;
            case EMissionType.FORBIDDEN:
                missionDropInfo = dropInfo[difficultyIndex].m_ForbiddenMission;
                break;
            case EMissionType.ARENA:
                missionDropInfo = dropInfo[difficultyIndex].m_ArenaMission;
                break;
            default:
                missionDropInfo = dropInfo[difficultyIndex].m_ForbiddenMission;
                break;
        }

        switch (MonoSingleton<LootManager>.Instance.GetCurrentChestRarity())
        {
            case ERarity.BRONZE:
                return missionDropInfo.Bronze; 
            case ERarity.SILVER:
                return missionDropInfo.Silver;
            case ERarity.GOLD:
                return missionDropInfo.Gold;
        }

        // Any chest rarity other than bronze, silver or gold gives no memory bits.
        return 0;
    }

    private EMissionType GetMissionType(EBattleType aBattleType)
    {
        // The listed regular and boss battle types count as knight missions.
        if (aBattleType == EBattleType.BOSS ||
            aBattleType == EBattleType.EASY ||
            aBattleType == EBattleType.HARD ||
            aBattleType == EBattleType.REGULAR ||
            aBattleType == EBattleType.BOSS_GAUNTLET )
        {
            return EMissionType.KNIGHT;
        }
        else if (aBattleType == EBattleType.MECH_EASY ||
                 aBattleType == EBattleType.MECH_REGULAR ||
                 aBattleType == EBattleType.MECH_HARD)
        {
            return EMissionType.MECH;
        }
        else if (aBattleType == EBattleType.MECH_FORBIDDEN)
        {
            return EMissionType.FORBIDDEN;
        }
        else if (aBattleType == EBattleType.ARENA)
        {
            return EMissionType.ARENA;
        }

        // Any battle type not listed above falls back to the knight column.
        return EMissionType.KNIGHT;
    }
}

/// <summary>
/// Per-mission quantities, each split by chest rarity; an array of these is indexed by difficulty.
/// </summary>
[System.Serializable]
public class MemoryBitDropInfo
{
    public string name;
    public QuantityFromRarity m_KnightMission;
    public QuantityFromRarity m_MechMission;
    public QuantityFromRarity m_ForbiddenMission;
    public QuantityFromRarity m_ArenaMission;
}

/// <summary>
/// Per-mission random ranges, one field for each mission type.
/// </summary>
[System.Serializable]
public class MemoryBitRangeDropInfo  
{
    public string name;
    public RangeInt m_KnightMission;
    public RangeInt m_MechMission;
    public RangeInt m_ForbiddenMission;
    public RangeInt m_ArenaMission;
}

/// <summary>
/// Per-mission fixed counts with no rarity split, read for squirebot death drops.
/// </summary>
[System.Serializable]
public class MemoryBitSingleDropInfo
{
    public string name;
    public int m_KnightMission;
    public int m_MechMission;
    public int m_ForbiddenMission;
    public int m_ArenaMission;
}
