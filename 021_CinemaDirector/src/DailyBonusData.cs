using System;
using BelmeZa;
using UnityEngine;

/// <summary>
/// Designer asset of the daily bonus chest: the wait between two chests and the loot, either a
/// blueprint from a loot table or an amount of memory bits.
/// </summary>
public class DailyBonusData : ScriptableObject
{
    public TimeSpanExposed m_WaitTime = new TimeSpanExposed();
    [Range(0.0f, 1.0f)]
    public float m_BlueprintChance;
    public RData m_BlueprintLootTable;
    public ERarity m_BlueprintRarity;
    /// <summary>
    /// Both ends are inclusive.
    /// </summary>
    public RangeInt m_MemoryBits = new RangeInt();

    public TimeSpan DailyBonusWaitTime
    {
        get { return new TimeSpan(m_WaitTime.m_Hours, m_WaitTime.m_Minutes, m_WaitTime.m_Seconds); }
    }

    /// <summary>
    /// Rolls the loot and gives it. When no blueprint is rolled or none can drop, memory bits are
    /// given instead.
    /// </summary>
    public DailyBonusLoot GiveRealLoot()
    {
        DailyBonusLoot loot = new DailyBonusLoot();
        if (UnityEngine.Random.value < m_BlueprintChance && !RData.IsNullOrEmpty(m_BlueprintLootTable))
        {
            loot.m_BlueprintGiven = LootManager.Instance.GetBlueprintReward(m_BlueprintLootTable.target as LootTable, EBattleType.DAILY, false, false, EKnightType.None, m_BlueprintRarity);
        }

        if (loot.m_BlueprintGiven != null)
        {
            loot.m_ItemType = EItemType.Blueprint;
            LootManager.Instance.AddBlueprintToInventory(loot.m_BlueprintGiven, EEconomyEventLocation.DailyBonusCompletion);
        }
        else
        {
            loot.m_ItemType = EItemType.Currency;
            loot.m_QuantityGiven = UnityEngine.Random.Range(m_MemoryBits.Min, m_MemoryBits.Max + 1);
            LootManager.Instance.AddMemoryBitsToWallet(loot.m_QuantityGiven, EEconomyEventLocation.DailyBonusCompletion);
        }
        return loot;
    }
}
